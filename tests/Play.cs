using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in is one process-wide player loop: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scenes as a player would: a fresh start, taps by name, keys and time.
/// </summary>
public static class Play
{
    static Play()
    {
        Program.Register();
    }

    /// <summary>
    /// A new run of the app with empty PlayerPrefs (set some with prefs), a store that has not
    /// answered yet, answers unpaid and, unless told, has no receipts, then the scene loaded and
    /// its first frame run.
    /// </summary>
    public static void Start(int scene, Action prefs = null, bool keepReceipts = false)
    {
        PlayerPrefs.DeleteAll();
        prefs?.Invoke();
        UnityPurchasing.TestStorePays = false;
        if (!keepReceipts)
        {
            UnityPurchasing.ClearTransactionLog();
        }
        typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        SceneManager.LoadScene(scene);
        EngineLoop.Frame();
    }

    public static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    public static T Get<T>(string name)
    {
        return Find(name).GetComponent<T>();
    }

    /// <summary>Taps the active object of that name; false when it took no tap.</summary>
    public static bool Tap(string name, int count = 1)
    {
        GameObject target = Find(name);
        return target != null && EngineLoop.Tap(target, count);
    }

    public static void Wait(float seconds)
    {
        EngineLoop.Run(seconds);
    }

    /// <summary>In level 1: opens the code panel's close-up and taps the digits of the code.</summary>
    public static void EnterCode(string code)
    {
        Tap("CodePanel");
        Wait(1);
        foreach (char digit in code)
        {
            Tap("Digit" + digit);
        }
    }

    /// <summary>In level 1: solves the code, takes the key and closes the item presenter.</summary>
    public static void TakeKey()
    {
        EnterCode(LevelScene.Code);
        Wait(1);
        Assert.True(Tap("KeyObject"));
        EngineLoop.Click(Vector2.zero);
        Wait(1);
    }

    /// <summary>Raises the spares and selects the item in the first one.</summary>
    public static void SelectKey()
    {
        Tap("InventoryButton");
        Wait(1);
        Assert.True(Tap("Spare1"));
    }

    /// <summary>What the game prints while the action runs.</summary>
    public static string Printed(Action action)
    {
        TextWriter console = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return printed.ToString();
    }
}
