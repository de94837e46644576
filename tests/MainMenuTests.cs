/*
 * Drives the main menu and the services it relies on: the intro, the sound toggle, the lobby doors
 * and scrolling, the loader, ads, purchases and the on-screen logger. Each test starts a scene,
 * optionally after storing preferences, then asserts on positions, panel alpha, sprite names,
 * printed lines and stored preferences. Store and ad behaviour is steered by static switches that
 * outlive a single test: the store-pays flag, ads marked as loaded, and a field reset by
 * reflection. Helpers therefore reset them after use, and one test does it in a finally block.
 */
using System;
using System.Reflection;
using AppodealAds.Unity.Api;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

public class MainMenuTests
{
    /// <summary>
    /// Collects every message as a "Type:message" line so tests can search the text with Contains.
    /// </summary>
    class Log : ILogger
    {
        public string Text = "";
        public void PushMessage(string m, LoggerMessageType t) { Text += t + ":" + m + "\n"; }
    }

    static string Scene => SceneManager.GetActiveScene().name;
    static string Pref(string key) => PlayerPrefs.GetString(key);
    /// <summary>
    /// Returns a setup action that stores the loading mode before the scene starts.
    /// </summary>
    static Action Mode(string m) => () => PlayerPrefs.SetString("MainMenuLoadingMode", m);
    static float Y(string name) => Play.Find(name).transform.position.y;
    static float X(string name) => Play.Find(name).transform.localPosition.x;
    static float Alpha(string name) => Play.Get<UIPanel>(name).alpha;
    static string Sprite(string name) => Play.Get<UISprite>(name).spriteName;
    /// <summary>
    /// Maps whatever the action printed to "music" or an empty string, based on whether background
    /// music started.
    /// </summary>
    static string Music(Action a) => Play.Printed(a).Contains("Sound: BackgroundMusic") ? "music" : "";

    /// <summary>
    /// Sets the private static "loaded" field of Appodeal to 0 through reflection, after a test has
    /// marked ads as loaded.
    /// </summary>
    static void NoAds() => typeof(Appodeal).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);

    /// <summary>
    /// The one-second wait lets the lobby finish appearing before the door is tapped. seconds is
    /// measured from that door tap.
    /// </summary>
    static void EnterLevel(float seconds)
    {
        Play.Tap("Play");
        Play.Wait(1);
        Play.Tap("Door1");
        Play.Wait(seconds);
    }

    /// <summary>
    /// The store pays only during the frame after the tap. The flag is then reset so later
    /// purchases are declined again.
    /// </summary>
    static void Buy()
    {
        UnityPurchasing.TestStorePays = true;
        Play.Tap("RemoveAds");
        EngineLoop.Frame();
        UnityPurchasing.TestStorePays = false;
    }

    [Fact]
    public void StartPlaysTheIntroAndLaunchesMusicAfterTheLogoFade()
    {
        // In the default mode no music plays while the logo fades. It starts between 1.9 s and 2.1
        // s.
        Assert.Equal("", Music(() => Play.Start(0)));
        Assert.Null(Play.Find("Loader"));
        Assert.Equal("SoundOn", Sprite("SoundButton"));
        Assert.Equal("True", Pref("AdsAllowed"));
        Assert.Equal("WithFalling", Pref("MainMenuLoadingMode"));
        // The falling part starts above the screen, between 1000 and 1079.
        Assert.InRange(Y("FallingPart"), 1000, 1079);
        Assert.InRange(Alpha("Logo"), 0.9f, 0.999f);
        Assert.Equal("", Music(() => Play.Wait(1.9f)));
        Assert.Equal("music", Music(() => Play.Wait(0.2f)));
        Assert.Equal(0, Alpha("Logo"));
        Assert.Equal(0, Y("RaisingPart"));
        Assert.NotNull(Play.Find("StartMenu"));
    }

    [Fact]
    public void SaveAndExitModeSkipsTheIntroAndCompletedLevelModeOpensTheLobby()
    {
        // WithoutFalling skips the intro: music plays at once and the logo is already transparent.
        Assert.Equal("music", Music(() => Play.Start(0, Mode("WithoutFalling"))));
        Assert.NotNull(Play.Find("StartMenu"));
        Assert.Null(Play.Find("Lobby"));
        Assert.Equal(0, Alpha("Logo"));
        // After the menu has read the mode it is set back to WithFalling, so each stored mode
        // applies to one start only.
        Assert.Equal("WithFalling", Pref("MainMenuLoadingMode"));
        // TunnelAtStart opens the lobby directly instead of the start menu.
        Assert.Equal("music", Music(() => Play.Start(0, Mode("TunnelAtStart"))));
        Assert.Null(Play.Find("StartMenu"));
        Assert.NotNull(Play.Find("Lobby"));
        Assert.Equal("WithFalling", Pref("MainMenuLoadingMode"));
    }

    [Fact]
    public void MenuButtonsOpenAddressesTheLobbyAndTheExitMenu()
    {
        Play.Start(0);
        string s = Play.Printed(() => { Play.Tap("MoreGames"); Play.Tap("Rate"); Play.Tap("Facebook"); });
        Assert.Contains("OpenURL: market://search?q=", s);
        Assert.Contains("OpenURL: market://details?id=", s);
        Assert.Contains("OpenURL: https://www.facebook.com/", s);
        // Escape opens the exit menu, and Backspace or Cancel closes it. Escape works in the lobby
        // too, and Exit there quits the application.
        EngineLoop.Key(KeyCode.Escape);
        Assert.NotNull(Play.Find("ExitMenu"));
        EngineLoop.Key(KeyCode.Backspace);
        Assert.Null(Play.Find("ExitMenu"));
        EngineLoop.Key(KeyCode.Escape);
        Assert.True(Play.Tap("Cancel"));
        Assert.Null(Play.Find("ExitMenu"));
        Assert.True(Play.Tap("Play"));
        Play.Wait(1);
        Assert.Null(Play.Find("StartMenu"));
        Assert.NotNull(Play.Find("Lobby"));
        EngineLoop.Key(KeyCode.Escape);
        Assert.Contains("Application.Quit", Play.Printed(() => Play.Tap("Exit")));
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void SoundButtonTogglesSoundsMusicAndSprite()
    {
        Play.Start(0, Mode("WithoutFalling"));
        string s = Play.Printed(() => Play.Tap("SoundButton"));
        // Turning sound off stops the music without playing a button sound, stores 0 and swaps the
        // sprite. Buttons are silent from then on.
        Assert.Contains("Sound stopped: BackgroundMusic", s);
        Assert.DoesNotContain("Sound: ", s);
        Assert.False(Play.Get<SoundsManager>("Sounds").SoundsActive);
        Assert.Equal(0, PlayerPrefs.GetInt("SoundsActive"));
        Assert.Equal("SoundOff", Sprite("SoundButton"));
        Assert.DoesNotContain("Sound", Play.Printed(() => Play.Tap("Rate")));
        s = Play.Printed(() => Play.Tap("SoundButton"));
        // Turning sound back on restarts the looping music and plays the button sound for this
        // tap.
        Assert.Contains("Sound: BackgroundMusic (looping)", s);
        Assert.Contains("Sound: Button", s);
        Assert.Equal(1, PlayerPrefs.GetInt("SoundsActive"));
        Assert.Equal("SoundOn", Sprite("SoundButton"));
        Assert.Contains("Sound: Button", Play.Printed(() => Play.Tap("Rate")));
    }

    [Fact]
    public void MusicWaitsForTheLogoAndStaysOffWhileSoundsAreOff()
    {
        Play.Start(0, () => PlayerPrefs.SetInt("SoundsActive", 0));
        Assert.Equal("SoundOff", Sprite("SoundButton"));
        // Sound starts off. Toggling it on during the logo fade does not start music early, and
        // toggling it off again means none starts after the fade.
        Assert.Equal("", Music(() => { Play.Tap("SoundButton"); Play.Tap("SoundButton"); Play.Wait(2.5f); }));
        Assert.Equal("music", Music(() => Play.Tap("SoundButton")));
    }

    [Fact]
    public void RemoveAdsStopsAdsOnlyWhenPaidAndStoreInitFollowsTheReceipt()
    {
        Play.Start(0);
        // An unpaid purchase leaves ads allowed.
        Play.Tap("RemoveAds");
        EngineLoop.Frame();
        Assert.Equal("True", Pref("AdsAllowed"));
        Buy();
        Assert.Equal("False", Pref("AdsAllowed"));
        // A restart keeping receipts first resets AdsAllowed to True. One frame later the store
        // initialises, finds the receipt and turns ads off again.
        Play.Start(0, keepReceipts: true);
        Assert.Equal("True", Pref("AdsAllowed"));
        EngineLoop.Frame();
        Assert.Equal("False", Pref("AdsAllowed"));
    }

    [Fact]
    public void RemoveAdsButtonBuysNothingWhenAdsAreOffAndStoreInitWithoutReceiptAllowsAds()
    {
        Play.Start(0, () => PlayerPrefs.SetString("AdsAllowed", "False"));
        // With ads already off, the button buys nothing. Without a receipt, store initialisation
        // sets AdsAllowed back to True.
        Buy();
        Assert.False(Play.Get<Purchaser>("Purchaser").IsProductBought(GameGlobalSettings.RemoveAdsID));
        Assert.Equal("True", Pref("AdsAllowed"));
    }

    [Fact]
    public void LobbyUnlocksCompletedDoorsScrollsAndGoesBack()
    {
        Play.Start(0, () => PlayerPrefs.SetInt("LastCompletedLevel", 1));
        Play.Tap("Play");
        Play.Wait(1);
        // LastCompletedLevel 1 unlocks door 2 only. Door 3 keeps a disabled sprite and rejects
        // taps.
        Assert.True(Play.Get<UISprite>("Door2").enabled);
        Assert.True(Play.Get<Collider2D>("Door2").enabled);
        Assert.False(Play.Get<UISprite>("Door3").enabled);
        Assert.False(Play.Tap("Door3"));
        Play.Tap("LobbyRight");
        Play.Wait(1);
        // Each arrow moves the scroll panel by 300: one right press gives -300, then two left
        // presses give 300.
        Assert.Equal(-300, X("ScrollPanel"));
        Play.Tap("LobbyLeft");
        Play.Wait(1);
        Play.Tap("LobbyLeft");
        Play.Wait(1);
        Assert.Equal(300, X("ScrollPanel"));
        Assert.True(Play.Tap("LobbyBack"));
        Play.Wait(1);
        Assert.Null(Play.Find("Lobby"));
        Assert.Equal(1, Alpha("StartMenu"));
    }

    [Fact]
    public void LobbyScrollStopsAtTheBordersAndNoCompletedLevelUnlocksOnlyDoor1()
    {
        Play.Start(0);
        Play.Tap("Play");
        Play.Wait(1);
        Assert.False(Play.Tap("Door2"));
        Play.Find("ScrollPanel").transform.localPosition = new Vector3(1900, 0, 0);
        Play.Tap("LobbyLeft");
        Play.Wait(1);
        // The scroll is clamped at ±2070: from 1900 a left press would pass 2200 but stops at
        // 2070.
        Assert.Equal(2070, X("ScrollPanel"));
        Play.Find("ScrollPanel").transform.localPosition = new Vector3(-1900, 0, 0);
        Play.Tap("LobbyRight");
        Play.Wait(1);
        Assert.Equal(-2070, X("ScrollPanel"));
    }

    [Fact]
    public void DoorFadesTheLoaderInFillsTheBarAndLoadsTheLevelASecondLater()
    {
        Play.Start(0);
        EnterLevel(0.2f);
        // Measured 0.2 s after the door tap, the loader is mid-fade.
        Assert.InRange(Alpha("Loader"), 0.1f, 0.9f);
        Play.Wait(2);
        UISlider bar = Play.Get<UISlider>("LoaderBar");
        Assert.Equal(1, Alpha("Loader"));
        // By 2.2 s the loader is opaque and the bar is part-filled. The bar is full by 3.7 s, yet
        // the level loads only after one more second.
        Assert.InRange(bar.value, 0.4f, 0.7f);
        Play.Wait(1.5f);
        Assert.True(bar.value > 0.99f);
        Assert.Equal("MainMenu", Scene);
        Play.Wait(1);
        Assert.Equal("Level1", Scene);
    }

    [Fact]
    public void LevelLoadsRightAfterTheBarWhenAnInterstitialIsShownOrAdsAreRemoved()
    {
        Play.Start(0);
        Appodeal.MarkLoadedForTest(Appodeal.INTERSTITIAL);
        EnterLevel(3.9f);
        // With an interstitial ready, or with ads removed, Level1 is already active 3.9 s after
        // the door tap.
        Assert.Equal("Level1", Scene);
        Play.Start(0);
        Buy();
        EnterLevel(3.9f);
        Assert.Equal("Level1", Scene);
        EngineLoop.Key(KeyCode.Space);
        // Once ads are removed, Space no longer shrinks the camera.
        Assert.Equal(1, Camera.main.rect.height);
    }

    [Fact]
    public void SpaceTogglesTheBannerLayoutAndRemoveAdsRestoresIt()
    {
        Play.Start(1);
        EngineLoop.Key(KeyCode.Space);
        // The banner layout reserves the bottom tenth of the screen and raises the inventory
        // button from -450 to -405. The assertions compare to two decimal places.
        Assert.Equal(new Rect(0, 0.1f, 1, 0.9f), Camera.main.rect);
        Assert.Equal(-405, Y("InventoryButton"), 2);
        EngineLoop.Key(KeyCode.Space);
        Assert.Equal(new Rect(0, 0, 1, 1), Camera.main.rect);
        Assert.Equal(-450, Y("InventoryButton"), 2);
        EngineLoop.Key(KeyCode.Space);
        // RemoveAds restores the full layout even while the banner layout is on. A later Space
        // turns the banner layout on again.
        Play.Get<AdvertiesmentManager>("Ads").RemoveAds();
        Assert.Equal(new Rect(0, 0, 1, 1), Camera.main.rect);
        Assert.Equal(-450, Y("InventoryButton"), 2);
        EngineLoop.Key(KeyCode.Space);
        Assert.Equal(-405, Y("InventoryButton"), 2);
    }

    [Fact]
    public void LoadedBannerShrinksTheLevelOnceButNeverTheMainMenu()
    {
        try
        {
            Play.Start(0);
            Appodeal.MarkLoadedForTest(Appodeal.BANNER_VIEW);
            Play.Wait(2.1f);
            // A loaded banner never shrinks the main menu camera.
            Assert.Equal(1, Camera.main.rect.height);
            Play.Start(1);
            Play.Wait(0.9f);
            Assert.Equal(1, Camera.main.rect.height);
            Play.Wait(0.2f);
            // In the level the camera shrinks between 0.9 s and 1.1 s after the start.
            Assert.Equal(0.9f, Camera.main.rect.height);
            NoAds();
            Play.Start(1);
            Appodeal.MarkLoadedForTest(Appodeal.BANNER_VIEW);
            // After the reset and restart the rect is already 0.9. After a second load it stays at
            // the single-shrink layout, with the button at -405.
            Assert.Equal(0.9f, Camera.main.rect.height);
            Play.Wait(2.1f);
            Assert.Equal(-405, Y("InventoryButton"), 2);
        }
        finally
        {
            // The finally block resets the loaded state even when an assertion fails.
            NoAds();
        }
    }

    [Fact]
    public void PurchaserAddsProductsAndReportsPurchasesAndFailures()
    {
        Play.Start(0);
        var log = new Log();
        Purchaser p = new GameObject("P").AddComponent<Purchaser>();
        p.Initialize(GameGlobalSettings.Products, log);
        string got = null;
        Purchaser.productPurchasedSuccess += (id, type) => got = id + type;
        // Initialize logs one "Added" line per product with its type.
        Assert.Contains("Normal:Added remove_ads, type: NonConsumable", log.Text);
        Assert.Contains("Normal:Added coins_1000, type: Consumable", log.Text);
        // Before the store has initialised, IsProductBought throws and BuyProduct only logs "Not
        // initialized".
        Assert.Throws<NullReferenceException>(() => p.IsProductBought("remove_ads"));
        p.BuyProduct("remove_ads");
        Assert.Contains("Error:BuyProductID FAIL. Not initialized", log.Text);
        EngineLoop.Frame();
        Assert.False(p.IsProductBought("remove_ads"));
        p.BuyProduct("coins_7");
        // After one frame the store is ready: an unknown ID fails at once, and a declined payment
        // is logged without raising productPurchasedSuccess.
        Assert.Contains("Error:BuyProductID: FAIL.", log.Text);
        p.BuyProduct("remove_ads");
        EngineLoop.Frame();
        Assert.Contains("Error:OnPurchaseFailed: FAIL. Product: 'remove_ads', PurchaseFailureReason: PaymentDeclined", log.Text);
        Assert.Null(got);
        UnityPurchasing.TestStorePays = true;
        p.BuyProduct("remove_ads");
        EngineLoop.Frame();
        UnityPurchasing.TestStorePays = false;
        // The event passes the ID and the type, concatenated here into "remove_adsNonConsumable".
        // ClearPurchases makes the product read as not bought.
        Assert.Equal("remove_adsNonConsumable", got);
        Assert.True(p.IsProductBought("remove_ads"));
        p.ClearPurchases();
        Assert.False(p.IsProductBought("remove_ads"));
    }

    [Fact]
    public void PurchaserNeedsALoggerAndObsoleteInitializeStopsOnMissingOrEmptyOffers()
    {
        Play.Start(0);
        var log = new Log();
        Purchaser p = new GameObject("P").AddComponent<Purchaser>();
        Assert.Throws<ArgumentNullException>(() => p.Initialize(GameGlobalSettings.Products, null));
#pragma warning disable CS0612
        // CS0612 is suppressed because this overload is obsolete. Each call below logs its problem
        // and stops before initialisation, so no OnInitialized line appears.
        Assert.Throws<ArgumentNullException>(() => p.Initialize(null, new string[0], new string[0]));
        p.Initialize(log, null, new[] { "a" });
        p.Initialize(log, new[] { "" }, new string[0]);
        p.Initialize(log, new[] { "c" }, new[] { "" });
#pragma warning restore CS0612
        EngineLoop.Frame();
        Assert.Contains("(consimableOffers == null", log.Text);
        Assert.Contains("one of consumable is null or empty", log.Text);
        Assert.Contains("one of non consumable is null or empty", log.Text);
        Assert.DoesNotContain("OnInitialized", log.Text);
    }

    [Fact]
    public void EnabledLoggerAddsColouredLinesAndMenuKeysToggleItsPanel()
    {
        Play.Start(0);
        // initializeOnStart makes the logger log its own start line on the first frame.
        Logger l = SceneKit.Logger(null).Set("initializeOnStart", true);
        string s = Play.Printed(() =>
        {
            EngineLoop.Frame();
            l.PushMessage("w", LoggerMessageType.Warning);
            l.PushMessage("e", LoggerMessageType.Error);
        });
        // Panel lines carry colour tags per message type, while the printed copy prefixes warnings
        // and errors with their type name.
        Assert.Equal(new[] { "[FFFFFF]Logger initialiazed[-]", "[FFEB04]w[-]", "[FF0000]e[-]" }, l.GetComponentInChildren<UITextList>().lines);
        Assert.Equal("Logger initialiazed\nWarning: w\nError: e\n", s.Replace("\r", ""));
        Collider2D[] colliders = l.GetComponentsInChildren<Collider2D>(true);
        // Menu shows the panel and enables every child collider, and L hides it and disables them
        // again.
        EngineLoop.Key(KeyCode.Menu);
        Assert.Equal(1, l.GetComponent<UIPanel>().alpha);
        Assert.All(colliders, c => Assert.True(c.enabled));
        EngineLoop.Key(KeyCode.L);
        Assert.Equal(0, l.GetComponent<UIPanel>().alpha);
        Assert.All(colliders, c => Assert.False(c.enabled));
    }

    [Fact]
    public void DisabledLoggerAddsNothingAndIgnoresTheMenuKey()
    {
        Play.Start(0);
        Logger l = Play.Get<Logger>("Logger");
        // The scene's own logger is not enabled: it prints nothing, keeps no lines and ignores
        // Menu.
        Assert.Equal("", Play.Printed(() => l.PushMessage("x", LoggerMessageType.Error)));
        Assert.Empty(l.GetComponentInChildren<UITextList>().lines);
        EngineLoop.Key(KeyCode.Menu);
        Assert.Equal(0, Alpha("Logger"));
        Assert.False(Play.Find("LogBlocker").GetComponent<Collider2D>().enabled);
    }
}
