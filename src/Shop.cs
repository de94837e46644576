/*
 * Runs a coins-shop panel of windows and the buttons that open, switch and close them. Initialize
 * runs once: it shows the starting count, hides the panel, fits every button through the ratio
 * fixer, and wires each click to a window change followed by the matching event. Offer buttons
 * pass their pack's amount to coinsPurchasingAttempt. Coin updates arrive through Coins or
 * CoinsCountHandler, and OnLevelCompletedHandler shuts the shop down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The coins shop: the coins shown beside its buttons, and a panel with three windows: 0 the hint
/// window, 1 the not-enough-coins window, 2 the offers, one button per coins pack.
/// </summary>
public class Shop : MonoBehaviour
{
    #region fields
    [SerializeField]
    private GameObject shopPanel;
    [SerializeField]
    private List<GameObject> shopWindows;
    [SerializeField]
    private UILabel coinsLabel;

    [Space(10)]
    [SerializeField]
    private UIButton shopButton;
    [SerializeField]
    private UIButton plusButton;
    [SerializeField]
    private UIButton closeButton;
    [SerializeField]
    private UIButton useHintButton;
    [SerializeField]
    private UIButton goToShopButton;
    /// <summary>
    /// In the order of the coins packs.
    /// </summary>
    [SerializeField]
    private List<UIButton> offerButtons;

    /// <summary>
    /// Last count shown; the Coins setter compares each new value with it to spot a payment.
    /// </summary>
    private int coins;
    private IAdjuster adjuster;
    /// <summary>
    /// Set at the end of Initialize, so later calls return at once; Adjust needs Initialize first,
    /// because adjuster stays null until then.
    /// </summary>
    private bool isInitialiazed;
    #endregion

    #region events
    /// <summary>
    /// Each event starts with an empty handler, so raising it needs no null check even when nothing
    /// subscribes.
    /// </summary>
    public event Action openShop = () => { };
    public event Action closeShop = () => { };
    public event Action plusClicked = () => { };
    public event Action useHintClicked = () => { };
    public event Action goToShopClicked = () => { };
    public event Action offerClicked = () => { };
    public event Action hintUsed = () => { };
    public event Action<int> coinsPurchasingAttempt = (a) => { };
    #endregion

    #region properties
    public List<GameObject> ShopWindows
    {
        get { return shopWindows; }
    }

    /// <summary>
    /// Shows the count; a count lower than the one shown means a hint was paid.
    /// </summary>
    public int Coins
    {
        set
        {
            // Any drop counts as a payment: going from 10 to 7 raises hintUsed, while 10 to 10 or
            // 10 to 12 only updates the label.
            bool paid = value < coins;
            coins = value;
            coinsLabel.text = value.ToString();
            if (paid)
            {
                hintUsed();
            }
        }
    }

    private IEnumerable<UIButton> Buttons
    {
        // Builds a new list on each read, with the offer buttons first and then the five fixed
        // buttons.
        get { return new List<UIButton>(offerButtons) { shopButton, plusButton, closeButton, useHintButton, goToShopButton }; }
    }
    #endregion

    public void Initialize(Func<bool> isRemoveAdsBought, IRatioFixer ratioFixer, IAdjuster adjuster, IPurchaser purchaser, ILogger logger, int coins, int[] coinsPacks)
    {
        if (isInitialiazed)
        {
            return;
        }
        this.adjuster = adjuster;
        this.coins = coins;
        coinsLabel.text = coins.ToString();
        shopPanel.SetActive(false);
        foreach (UIButton b in Buttons)
        {
            ratioFixer.Adjust(b.GetComponent<UIWidget>());
            ratioFixer.Adjust(b.GetComponent<Collider2D>(), true, false, false, false);
        }

        shopButton.onClick.Add(new EventDelegate(() => { OpenShop(shopWindows[0]); openShop(); }));
        plusButton.onClick.Add(new EventDelegate(() => { OpenShop(shopWindows[2]); plusClicked(); }));
        closeButton.onClick.Add(new EventDelegate(() => { CloseShop(); closeShop(); }));
        useHintButton.onClick.Add(new EventDelegate(() => useHintClicked()));
        goToShopButton.onClick.Add(new EventDelegate(() => { GoToWindow(shopWindows[2]); goToShopClicked(); }));
        for (int i = 0; i < offerButtons.Count; i++)
        {
            // coinsPacks needs at least as many entries as offerButtons; copying into pack gives
            // each handler its own amount, whereas capturing i would make every handler read the
            // value i has after the loop.
            int pack = coinsPacks[i];
            offerButtons[i].onClick.Add(new EventDelegate(() => { offerClicked(); coinsPurchasingAttempt(pack); }));
        }

        isInitialiazed = true;
    }

    public void GoToWindow(GameObject window)
    {
        foreach (GameObject w in shopWindows)
        {
            // Only the given window stays active; a window that is not in the list hides them all.
            w.SetActive(w == window);
        }
    }

    public void CloseShop()
    {
        shopPanel.SetActive(false);
    }

    public void CoinsCountHandler(int value)
    {
        Coins = value;
    }

    public void OnLevelCompletedHandler()
    {
        // Stops coin updates and turns off every button's collider, so the buttons stop taking
        // clicks once the level is complete.
        GameGlobalSettings.coinsCountChanges -= CoinsCountHandler;
        foreach (UIButton b in Buttons)
        {
            b.GetComponent<Collider2D>().enabled = false;
        }
    }

    public void Adjust(Vector2 size)
    {
        foreach (UIButton b in Buttons)
        {
            adjuster.Adjust(b.GetComponent<Collider2D>(), size);
            adjuster.Adjust(b.GetComponent<UIWidget>(), size);
        }
    }

    private void OpenShop(GameObject window)
    {
        shopPanel.SetActive(true);
        GoToWindow(window);
    }
}
