/*
 * Drives the level scene end to end: each test starts a scene, often after seeding preferences,
 * then acts through taps, clicks and timed waits and asserts on widget alpha, collider state,
 * sprite names, labels and stored preferences. The lookup helpers at the top find objects by name
 * under the "Level" root, including inactive ones, so each query needs that root in the current
 * scene. Many waits bracket a fade, asserting once just before and once just after it ends, so the
 * timing numbers matter.
 */
using System;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
    /// <summary>
    /// Passing true to GetComponentsInChildren includes inactive children, so hidden rooms and
    /// panels can still be found. First throws when no child has the name, so a misspelt name fails
    /// with an exception rather than a null. When a name repeats, the first match in hierarchy
    /// order wins.
    /// </summary>
    static GameObject G(string n) => Play.Find("Level").GetComponentsInChildren<Transform>(true).First(t => t.name == n).gameObject;
    /// <summary>
    /// A, On, S and C each run the full search in G again. If the component is missing,
    /// GetComponent returns null and the member access throws.
    /// </summary>
    static float A(string n) => G(n).GetComponent<UIWidget>().alpha;
    static bool On(string n) => G(n).GetComponent<Collider2D>().enabled;
    static string S(string n) => G(n).GetComponent<UISprite>().spriteName;
    static T C<T>(string n) => G(n).GetComponent<T>();
    /// <summary>
    /// Key, Inv and Hints are properties, not cached fields, so each access resolves again in
    /// whatever scene is loaded at that moment.
    /// </summary>
    static Item Key => C<Item>("KeyItem");
    static Inventory Inv => C<Inventory>("Inventory");
    /// <summary>
    /// Unity's GetString returns an empty string for a missing key, which the save-and-exit test
    /// relies on when it checks that both saved level keys are gone.
    /// </summary>
    static string Pref(string k) => PlayerPrefs.GetString(k);
    static bool Shown(string n) => G(n).activeInHierarchy;
    static HintsManager Hints => C<HintsManager>("Hints");
    /// <summary>
    /// The balance decides the outcome: with 150 coins the purchase leaves 50, and with too few
    /// coins the no-coins window opens instead.
    /// </summary>
    static void BuyHint() { Play.Tap("ShopButton"); Play.Tap("UseHint"); }

    /// <summary>
    /// Walks the winning path from the start of the level: take the key, leave the close-up, move
    /// right to the corridor, select the key and tap the door. Each one-second wait lets a room
    /// fade finish, because taps stay disabled until it does. The final assert checks the boolean
    /// that Play.Tap returns for the door.
    /// </summary>
    static void Finish()
    {
        Play.TakeKey();
        Play.Tap("Back");
        Play.Wait(1);
        Play.Tap("Right");
        Play.Wait(1);
        Play.SelectKey();
        Assert.True(Play.Tap("Door"));
    }

    /// <summary>
    /// The coin preference is set in the setup action before scene 1 starts, so the level reads
    /// this balance when it starts.
    /// </summary>
    static void Coins(int n) => Play.Start(1, () => PlayerPrefs.SetInt("CoinsCurrentValue", n));

    [Fact]
    public void LevelStartsWithEveryPartReady()
    {
        // Scene 0 is started and scene 1 loaded by hand so the camera width can be set before the
        // first frame runs.
        Play.Start(0, () => PlayerPrefs.SetInt("CoinsCurrentValue", 250));
        SceneManager.LoadScene(1);
        Camera.main.pixelWidth = 1440;
        EngineLoop.Frame();
        Play.Wait(1);
        Assert.Equal((75, 75f), (C<UIWidget>("ShopButton").width, C<BoxCollider2D>("Offer100").size.x));
        Assert.True(G("Cell").activeSelf);
        Assert.False(G("Corridor").activeSelf);
        Assert.False(G("CodePanelView").activeSelf);
        Assert.True(On("Right") && A("Right") == 1);
        Assert.False(On("Back") || On("Left"));
        // Alphas are never negative, so a sum of 0 means both Back and Left are fully transparent.
        Assert.Equal(0, A("Back") + A("Left"));
        Assert.Equal("250", C<UILabel>("Coins").text);
        Assert.False(G("Loader").activeSelf);
        Assert.False(G("ShopPanel").activeSelf);
        Assert.Equal(0, A("ItemPresenter"));
    }

    [Fact]
    public void PlayerPathCompletesTheLevelAndUnlocksTheNextDoor()
    {
        Play.Start(1);
        UILabel coins = C<UILabel>("Coins");
        Finish();
        Assert.Equal(1, PlayerPrefs.GetInt("LastCompletedLevel"));
        Assert.Equal("TunnelAtStart", Pref("MainMenuLoadingMode"));
        Play.Wait(8);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Play.Get<Collider2D>("Door2").enabled);
        Assert.False(Play.Get<Collider2D>("Door3").enabled);
        // The label was captured in the level scene. It still reads 0 after the global coin value
        // becomes 7, so setting that value does not update this label.
        GameGlobalSettings.CoinsCurrentValue = 7;
        Assert.Equal("0", coins.text);
        Play.Tap("Door2");
        Play.Wait(6);
        Assert.Equal(2u, C<LocationsManager>("Locations").LevelNumber);
    }

    [Fact]
    public void CompletingNeverLowersAHigherStoredLevel()
    {
        // Seeding 3 before the start checks that finishing level 1 leaves a higher stored value
        // unchanged.
        Play.Start(1, () => PlayerPrefs.SetInt("LastCompletedLevel", 3));
        Finish();
        Assert.Equal(3, PlayerPrefs.GetInt("LastCompletedLevel"));
    }

    [Fact]
    public void MovingRightAndLeftFadesRoomsAndReenablesTapsAfterTheFade()
    {
        Play.Start(1);
        // Play.Printed returns what the action printed, and sounds show up as "Sound: <name>"
        // lines.
        Assert.Contains("Sound: Walk", Play.Printed(() => Play.Tap("Right")));
        Assert.False(On("Right"));
        Assert.True(G("Cell").activeSelf);
        Play.Wait(1);
        Assert.False(G("Cell").activeSelf);
        Assert.Equal(1, A("Corridor"));
        Assert.True(On("Left") && A("Left") == 1);
        Assert.Equal(0, A("Right"));
        Play.Tap("Left");
        // CodePanel's tap is rejected during the fade. Its gesture is still off at 0.4 s and back
        // on by 0.6 s, so the fade ends between those two points.
        Assert.False(Play.Tap("CodePanel"));
        Play.Wait(0.4f);
        Assert.False(C<TapGesture>("CodePanel").enabled);
        Play.Wait(0.2f);
        Assert.True(C<TapGesture>("CodePanel").enabled);
        Assert.False(G("Corridor").activeSelf);
        Assert.True(On("Right"));
        Assert.Equal(0, C<UIWidget>("CodePanel").depth);
    }

    [Fact]
    public void LeavingTheCloseUpByBackSwitchesItsPuzzleOff()
    {
        Play.Start(1);
        // "42" is a partial code, so the digits stay live and the label shows what has been typed
        // so far.
        Play.EnterCode("42");
        Assert.True(On("Digit1") && On("Back"));
        Assert.Equal("42", C<UILabel>("CodeLabel").text);
        Play.Tap("Back");
        // Back turns the digit colliders off at once, while the view itself is deactivated only
        // after the one-second fade.
        Assert.False(On("Digit1") || On("Digit4"));
        Play.Wait(1);
        Assert.False(G("CodePanelView").activeSelf);
        Assert.Equal(0, A("Back"));
    }

    [Fact]
    public void TappableRunsItemActionsOnlyWithItsItemInTheSetOrder()
    {
        Play.Start(0);
        // Scene 1 is loaded by hand so the box can be added before its first frame.
        SceneManager.LoadScene(1);
        // The box requires the key.
        var box = SceneKit.Tappable("Box", G("Cell"), 0, 300).Set("requaredItem", Key);
        string log = "";
        box.actionsWithoutItem.AddListener(() => log += "a");
        box.actionsWithItem.AddListener(() => log += "b");
        EngineLoop.Frame();
        Play.Tap("Box");
        Inv.PickUpItemWithOutPresenter(Key);
        Play.SelectKey();
        Play.Tap("Box");
        box.withItemFirst = true;
        Play.Tap("Box");
        // Trace of the log: a tap with nothing selected gives "a". With the key selected both
        // lists run, without-item first, giving "aab". After withItemFirst is set the order flips
        // to "ba", giving "aabba".
        Assert.Equal("aabba", log);
        box.Set("requaredItem", SceneKit.Add<Item>(SceneKit.Node("Other")));
        Play.Tap("Box");
        // Once the box requires a different item, the selected key counts as no item, so only "a"
        // is added.
        Assert.Equal("aabbaa", log);
    }

    [Fact]
    public void TappableFadesSwitchesCollidersKeepsStateAndAnchors()
    {
        Play.Start(1);
        var io = C<InteractableObject>("CodePanel");
        Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0 }, C<InteractableObject>("KeyObject").GetState());
        // The original state is kept so it can be restored after the changes below.
        byte[] state = io.GetState();
        int hidden = 0;
        io.onFadeInOnFinish.AddListener(() => hidden++);
        // FadeIn hides the panel here. DisableCollider makes the next tap fail at once, and
        // onFadeInOnFinish fires once, between 0.4 s and 0.6 s.
        io.FadeIn();
        io.DisableCollider();
        Assert.False(Play.Tap("CodePanel"));
        Play.Wait(0.4f);
        Assert.Equal(0, hidden);
        Play.Wait(0.2f);
        Assert.Equal(1, hidden);
        Assert.Equal(0, A("CodePanel"));
        io.FadeOut();
        io.EnableColliders();
        Play.Wait(1);
        Assert.True(On("CodePanel") && A("CodePanel") == 1);
        io.SetState(false, false, 0.5f);
        // The state is two flag bytes followed by the four bytes BitConverter gives for the alpha,
        // so SetState(false, false, 0.5f) reads back as {0, 0} plus the bytes of 0.5f.
        Assert.Equal(new byte[] { 0, 0 }.Concat(BitConverter.GetBytes(0.5f)), io.GetState());
        // Restoring from the captured bytes brings back the enabled sprite, the live collider and
        // full alpha together.
        io.SetState(state);
        Assert.True(C<UISprite>("CodePanel").enabled && On("CodePanel") && A("CodePanel") == 1);
        // ResetID assigns a fresh ID that parses as a GUID.
        io.ResetID();
        Assert.True(Guid.TryParse(io.ID, out _));
        Assert.Same(G("Screen"), C<UIWidget>("Door").anchorTarget);
    }

    [Fact]
    public void TakenItemIsStoredSelectedAndPresented()
    {
        Play.Start(1);
        // "4213" is the correct code. It leaves the code on the label, turns the digits off and
        // enables the key object, which fades in over one second.
        Play.EnterCode("4213");
        Assert.Equal("4213", C<UILabel>("CodeLabel").text);
        Assert.True(On("KeyObject") && On("CodePanel"));
        Assert.False(On("Digit1"));
        Play.Wait(1);
        Assert.Equal(1, A("KeyObject"));
        Assert.Contains("Sound: PickUp", Play.Printed(() => Play.Tap("KeyObject")));
        Play.Wait(0.6f);
        Assert.Equal(1, A("ItemPresenter"));
        Assert.Equal("Key", S("Spare1"));
        // A click anywhere dismisses the presenter within 0.6 s.
        EngineLoop.Click(Vector2.zero);
        Play.Wait(0.6f);
        Assert.Equal(0, A("ItemPresenter"));
        Play.Tap("InventoryButton");
        // The slots stay disabled while the spares move, and come back once they reach y 0.
        Assert.False(On("Spare1") || On("MainSlot"));
        Play.Wait(0.6f);
        Assert.Equal(0, G("Spares").transform.localPosition.y);
        Assert.True(On("Spare1") && On("Spare4"));
        Assert.Contains("Sound: Select", Play.Printed(() => Play.Tap("Spare1")));
        Assert.Equal("Key", S("MainSlot"));
        Assert.Same(Key, Inv.SelectedItem);
        // Tapping the already selected spare with Play.Tap's second argument set to 2 brings the
        // presenter back.
        Play.Tap("Spare1", 2);
        Play.Wait(0.6f);
        Assert.Equal(1, A("ItemPresenter"));
    }

    [Fact]
    public void SparesGoDownByButtonOutsidePressOrAfterTenSeconds()
    {
        Play.Start(1);
        Inv.PickUpItemWithOutPresenter(Key);
        Play.Tap("MainSlot");
        Play.Wait(1);
        Play.Tap("InventoryButton");
        Play.Wait(1);
        // At y -400 the spares are down: the main slot is live and the spare slots are off.
        Assert.Equal(-400, G("Spares").transform.localPosition.y);
        Assert.True(On("MainSlot") && !On("Spare1"));
        Play.Tap("InventoryButton");
        Play.Wait(1);
        EngineLoop.Click(Vector2.zero);
        Play.Wait(1);
        Assert.False(Inv.IsSparesUp);
        Play.Tap("InventoryButton");
        Play.Wait(1);
        // The spares were raised one second before this tap on an empty slot. They are still up 9
        // s after rising and down by 11 s, which matches the ten-second limit in the test name.
        Play.Tap("Spare2");
        Play.Wait(8);
        Assert.True(Inv.IsSparesUp);
        Play.Wait(2);
        Assert.False(Inv.IsSparesUp);
        Assert.Equal(-400, G("Spares").transform.localPosition.y);
    }

    [Fact]
    public void ItemPickedUpWithoutPresenterIsUsedAndDestroyed()
    {
        Play.Start(1);
        Assert.False(Inv.Contains(Key));
        // For an item not in the inventory, ItemSlotPosition returns the zero vector.
        Assert.Equal(Vector3.zero, Inv.ItemSlotPosition(Key));
        Inv.PickUpItemWithOutPresenter(Key);
        Play.Wait(1);
        Assert.Equal(0, A("ItemPresenter"));
        Assert.True(Inv.Contains(Key));
        Assert.Equal(new Vector3(-300, -300, 0), Inv.ItemSlotPosition(Key));
        Assert.Equal(new Vector3(700, -450, 0), Inv.MainslotPosition());
        Play.SelectKey();
        // UseAndDestroyItem consumes the selected key: it clears the selection and empties both
        // the main slot and the spare slot sprite atlas.
        Inv.UseAndDestroyItem();
        Assert.False(Inv.Contains(Key));
        Assert.Null(Inv.SelectedItem);
        Assert.Null(C<UISprite>("MainSlot").atlas);
        Assert.Null(C<UISprite>("Spare1").atlas);
    }

    [Fact]
    public void PresenterShowsTheItemLargeUntilTheNextPress()
    {
        Play.Start(1);
        Inv.PickUpItem(Key);
        Play.Wait(0.6f);
        var sprite = C<UISprite>("ItemPresenter");
        // PickUpItem, unlike the no-presenter variant, shows the item at 725 by 241 within 0.6 s.
        Assert.Equal(("Key", 1f, 725, 241), (sprite.spriteName, sprite.alpha, sprite.width, sprite.height));
        // Any press, here on the coin label, starts a fade-out that is still partly visible at 0.4
        // s and done by 0.6 s.
        Play.Tap("Coins");
        Play.Wait(0.4f);
        Assert.True(sprite.alpha > 0);
        Play.Wait(0.2f);
        Assert.Equal(0, sprite.alpha);
    }

    [Fact]
    public void WrongCodeShowsWrongAndResets()
    {
        Play.Start(1);
        Play.EnterCode("1111");
        Assert.False(On("Digit1") || On("Digit2"));
        // The label keeps the wrong code until between 0.9 s and 1.1 s, then shows "Wrong".
        // Between 1.9 s and 2.1 s the digits come back and the label is cleared.
        Play.Wait(0.9f);
        Assert.Equal("1111", C<UILabel>("CodeLabel").text);
        Play.Wait(0.2f);
        Assert.Equal("Wrong", C<UILabel>("CodeLabel").text);
        Play.Wait(0.8f);
        Assert.False(On("Digit3"));
        Play.Wait(0.2f);
        Assert.True(On("Digit3") && On("Digit4"));
        Assert.Equal("", C<UILabel>("CodeLabel").text);
        Assert.Equal(0, A("KeyObject"));
        Play.EnterCode("4213");
        Assert.True(On("KeyObject"));
    }

    [Fact]
    public void BoughtHintShowsItsStepPerLocationAndFinishes()
    {
        // 150 coins less the hint price leaves 50, as asserted below.
        Coins(150);
        Assert.Contains("Sound: Hint", Play.Printed(BuyHint));
        Assert.Equal(50, PlayerPrefs.GetInt("CoinsCurrentValue"));
        Assert.Equal("50", C<UILabel>("Coins").text);
        Assert.False(G("ShopPanel").activeSelf);
        Assert.Equal(1, A("TapPanelStep"));
        // Hint steps follow the current location: in the corridor the default step shows and the
        // cell's tap-panel step hides.
        Play.Tap("Right");
        Assert.Equal(1, A("DefaultStep"));
        Assert.Equal(0, A("TapPanelStep"));
        Play.Wait(1);
        Play.Tap("Left");
        Play.Wait(1);
        Play.Tap("CodePanel");
        // A product of 1 means both digit markers are fully visible.
        Assert.Equal(1, A("CodeDigit1") * A("CodeDigit4"));
        Assert.Equal(0, A("TapPanelStep") + A("DefaultStep"));
        Play.Wait(1);
        Play.EnterCode("4213");
        Play.Wait(1);
        Assert.Equal(0, A("CodeDigit1"));
        // Entering the code finishes the code hint, so only the key hint is left in the queue.
        Assert.Equal("KeyHint", Hints.Hints.Single().name);
    }

    [Fact]
    public void KeyHintPointsAtTheInventoryUntilTheKeyIsSelected()
    {
        Coins(250);
        Play.TakeKey();
        BuyHint();
        Assert.Equal(1, A("TakeKeyStep"));
        // Forcing the open-door step does not hide the take-key marker while the player stays in
        // this location, and no pointer appears.
        C<Hint>("KeyHint").SetStep(C<HintStep>("OpenDoorStep"));
        Play.Wait(1);
        Assert.Equal((1, 0f), (A("TakeKeyStep"), A("PointerCircle")));
        BuyHint();
        Assert.True(G("NoCoinsWindow").activeSelf);
        // The second purchase shows the no-coins window and leaves the balance at 150.
        Assert.Equal(150, PlayerPrefs.GetInt("CoinsCurrentValue"));
        Play.Tap("CloseShop");
        Play.Tap("Back");
        Play.Wait(1);
        Play.Tap("Right");
        Play.Wait(1);
        Assert.Equal(0, A("OpenDoorStep"));
        Assert.Equal(1, A("PointerCircle"));
        // In the corridor, without a selected item, the pointer sits on the main slot position,
        // which is the MainslotPosition value asserted in the pickup test.
        Assert.Equal(new Vector3(700, -450, 0), G("PointerCircle").transform.localPosition);
        Play.Tap("InventoryButton");
        Play.Wait(1);
        // Opening the inventory moves the pointer onto the spare slot that holds the key.
        Assert.Equal(G("Spare1").transform.position, G("PointerCircle").transform.position);
        Play.Tap("Spare1");
        Assert.Equal(1, A("OpenDoorStep"));
        Assert.Equal(0, A("PointerCircle"));
        Play.Tap("Door");
        // Opening the door finishes the last hint, which empties the queue and deactivates the
        // manager.
        Assert.Empty(Hints.Hints);
        Assert.False(Hints.IsActive);
    }

    [Fact]
    public void FinishingALaterHintPrunesTheQueueAndEditorToolsWork()
    {
        Coins(100);
        var hints = Hints;
        // Finishing KeyHint, which sits after CodeHint, also drops the earlier hint, leaving the
        // queue empty.
        C<Hint>("KeyHint").FinishHint();
        Assert.Empty(hints.Hints);
        Assert.DoesNotContain("Error", Play.Printed(BuyHint));
        Assert.False(hints.IsActive);
        // GatherAll rebuilds the queue from the scene in hierarchy order.
        hints.GatherAll();
        Assert.Equal("CodeHint,KeyHint", string.Join(",", hints.Hints.Select(h => h.name)));
        Assert.Equal("DefaultStep", hints.AllSteps[0].name);
        Assert.Equal("EnterCodeStep", hints.AllSteps.Last().name);
        hints.GenerateSteps();
        // Skip(5) assumes exactly five existing steps come before the generated ones. Generated
        // steps are named after their tappables and placed under their location, so Door's step is
        // under Corridor and requires the key.
        var steps = hints.GetComponentsInChildren<HintStep>(true).Skip(5).ToArray();
        Assert.Equal("CodePanel,Door,KeyObject,Digit1,Digit2,Digit3,Digit4", string.Join(",", steps.Select(h => h.name)));
        Assert.Equal("Corridor", steps[1].transform.parent.name);
        Assert.Same(G("Corridor").GetComponent<Location>(), steps[1].Location);
        Assert.Same(Key, steps[1].requaredItem);
        Assert.Null(steps[0].requaredItem);
        // A box collider is added first so that Remove2Dcolliders has something to remove.
        SceneKit.Box(G("TapPanelStep"));
        hints.Remove2Dcolliders();
        Assert.Null(C<Collider2D>("TapPanelStep"));
    }

    [Fact]
    public void ShopOpensClosesAndSwitchesWindows()
    {
        Coins(40);
        // The shop opens on the hint window, and its button plays the button sound.
        Assert.Contains("Sound: Button", Play.Printed(() => Play.Tap("ShopButton")));
        Assert.True(Shown("HintWindow"));
        Assert.False(Shown("NoCoinsWindow") || Shown("OffersWindow"));
        Play.Tap("UseHint");
        // With 40 coins the hint purchase switches to the no-coins window and the balance is
        // unchanged.
        Assert.True(Shown("NoCoinsWindow") && !Shown("HintWindow"));
        Assert.Equal("40", C<UILabel>("Coins").text);
        Play.Tap("GoToShop");
        Assert.True(Shown("OffersWindow") && !Shown("NoCoinsWindow"));
        Play.Tap("CloseShop");
        Assert.False(Shown("ShopPanel"));
        // The plus button opens the shop directly on the offers window.
        Play.Tap("Plus");
        Assert.True(Shown("OffersWindow") && !Shown("HintWindow"));
    }

    [Fact]
    public void CoinPacksAreCreditedOnlyWhenTheStorePays()
    {
        Coins(40);
        Play.Tap("Plus");
        // The store does not pay by default, so the offer credits nothing.
        Play.Tap("Offer100");
        Play.Wait(0.1f);
        Assert.Equal(40, PlayerPrefs.GetInt("CoinsCurrentValue"));
        UnityEngine.Purchasing.UnityPurchasing.TestStorePays = true;
        string printed = Play.Printed(() => { Play.Tap("Offer500"); Play.Wait(0.1f); });
        Assert.Contains("Sound: Purchase", printed);
        // Once the store pays, the 500 pack is added to the 40 coins already held, giving 540.
        Assert.Equal(540, PlayerPrefs.GetInt("CoinsCurrentValue"));
        Assert.Equal("540", C<UILabel>("Coins").text);
    }

    [Fact]
    public void PauseDropsTheMenuAndSaveAndExitKeepsTheLevel()
    {
        Play.Start(1);
        Play.TakeKey();
        Play.Tap("Pause");
        Play.Wait(0.6f);
        // The pause menu drops to y 0 within 0.6 s, and the blocker collider turns on. A second
        // tap sends the menu back to 1080.
        Assert.Equal(Vector3.zero, G("PauseMenu").transform.localPosition);
        Assert.True(On("PauseBlocker"));
        Play.Tap("Pause");
        Play.Wait(0.6f);
        Assert.Equal(1080, G("PauseMenu").transform.localPosition.y);
        Assert.False(On("PauseBlocker"));
        Play.Tap("SaveAndExitButton");
        // Save and exit stores the next menu mode, the item list and the per-object state. It then
        // disables every control at once.
        Assert.Equal("WithoutFalling", Pref("MainMenuLoadingMode"));
        Assert.Equal("1", Pref("LevelItems1"));
        Assert.Contains("io-Digit1:", Pref("LevelState1"));
        Assert.False(On("InventoryButton") || On("MainSlot") || On("Spare1") || On("Pause") || On("ShopButton") || On("Back") || On("KeyObject"));
        Play.Wait(1.9f);
        // The loader is still transparent at 1.9 s and fully shown by 2.6 s. The main menu then
        // arrives with music and with the logo already faded, because this mode skips the intro.
        Assert.Equal(0, Play.Get<UIPanel>("Loader").alpha);
        Play.Wait(0.7f);
        Assert.Equal(1, Play.Get<UIPanel>("Loader").alpha);
        Assert.Contains("Sound: BackgroundMusic (looping)", Play.Printed(() => Play.Wait(4.5f)));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.NotNull(Play.Find("StartMenu"));
        Assert.Equal(0, Play.Get<UIPanel>("Logo").alpha);
        Play.Tap("Play");
        Play.Wait(1);
        Play.Tap("Door1");
        Play.Wait(6);
        // Re-entering level 1 restores the key into the spare slot and keeps the already taken key
        // object hidden and disabled.
        Assert.Equal("Key", S("Spare1"));
        Assert.False(On("KeyObject") || On("Digit1") || On("CodePanel"));
        Assert.Equal(0, A("KeyObject"));
        Play.Tap("Right");
        Play.Wait(1);
        Play.SelectKey();
        Play.Tap("Door");
        // Finishing the level deletes both saved keys, so their concatenation is empty.
        Assert.Equal("", Pref("LevelState1") + Pref("LevelItems1"));
    }

    [Fact]
    public void SavedStateIsRestoredAndUnknownIdsAreSkipped()
    {
        string printed = Play.Printed(() => Play.Start(1, () =>
        {
            // Saved state is a ";"-separated list of "id:base64" entries. The KeyObject entry
            // holds two flag bytes set to 1 and the float 1, and "bogus" matches no object in the
            // level.
            PlayerPrefs.SetString("LevelState1", "io-KeyObject:" + Convert.ToBase64String(new byte[] { 1, 1 }.Concat(BitConverter.GetBytes(1f)).ToArray()) + ";bogus:AQE=");
            PlayerPrefs.SetString("LevelItems1", "1");
        }));
        // The unknown ID is reported with this exact message and skipped, while the known entry is
        // still applied.
        Assert.Contains("Found key duplicate : bogus", printed);
        Assert.True(On("KeyObject") && A("KeyObject") == 1);
        Assert.Equal("Key", S("Spare1"));
        Play.Tap("Pause");
        Play.Tap("SaveAndExitButton");
        Assert.Equal("1", Pref("LevelItems1"));
        // Saving again writes the KeyObject entry at the start of the state string.
        Assert.StartsWith("io-KeyObject:AQEAAIA/", Pref("LevelState1"));
    }
}
