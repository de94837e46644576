using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Settings shared by the main menu and the levels; the player's progress and coins are kept in
/// PlayerPrefs.
/// </summary>
public static class GameGlobalSettings
{
    /// <summary>
    /// Raised with the new count whenever CoinsCurrentValue is set.
    /// </summary>
    public static event Action<int> coinsCountChanges = (a) => { };

    /// <summary>
    /// The design aspect ratio that RatioFixer corrects for.
    /// </summary>
    public const float OriginalRatio = 16f / 9f;

    public const string AppodealAppId = "<appodeal-app-key>";

    public const string RemoveAdsID = "remove_ads";

    /// <summary>
    /// A coins product id is this template followed by the amount, e.g. "coins_100".
    /// </summary>
    public const string CoinsProductIdTemplate = "coins_";

    public const int SingleHintCost = 100;

    public static readonly int[] CoinsPacks = { 100, 500, 1000 };

    /// <summary>
    /// The same key that LevelRecorder uses.
    /// </summary>
    private const string lastCompletedLevelKey = "LastCompletedLevel";

    private const string coinsKey = "CoinsCurrentValue";

    /// <summary>
    /// Remove-ads as a non-consumable, and one consumable per coins pack.
    /// </summary>
    public static Dictionary<string, ProductType> Products
    {
        get
        {
            var products = new Dictionary<string, ProductType>();
            products.Add(RemoveAdsID, ProductType.NonConsumable);
            foreach (int pack in CoinsPacks)
            {
                products.Add(CoinsProductIdTemplate + pack, ProductType.Consumable);
            }
            return products;
        }
    }

    public static uint LastCompletedLevel
    {
        get { return (uint)PlayerPrefs.GetInt(lastCompletedLevelKey); }
        set { PlayerPrefs.SetInt(lastCompletedLevelKey, (int)value); }
    }

    public static int CoinsCurrentValue
    {
        get { return PlayerPrefs.GetInt(coinsKey); }
        set
        {
            PlayerPrefs.SetInt(coinsKey, value);
            coinsCountChanges(value);
        }
    }
}
