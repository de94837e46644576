/*
 * Builds small scenes with the SceneKit helpers and drives them through Play and EngineLoop to
 * check game components: item and slot sizing, the code-entering and tumbler puzzles, RatioFixer
 * and Adjuster scaling, the picture animation, RandomCounter, PositionRestriction, LevelRecorder
 * and InteractableArea. Each test first starts a scene: either the camera-only scene 9 registered
 * in the static constructor, or scene 1 loaded on top of it through Level. It then adds its own
 * objects and runs EngineLoop.Frame before acting, so the new components get a frame first.
 * Play.Wait moves time on for the fade and animation checks.
 */
using System;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static SceneKit;

public class ComponentTests
{
    /// <summary>
    /// Runs once, before the class is first used, and registers scene 9 as an "Empty" scene whose
    /// builder only makes a camera.
    /// </summary>
    static ComponentTests() => SceneManager.Register(9, "Empty", () => Camera());

    static void Empty() => Play.Start(9);

    static void Level()
    {
        Empty();
        // Scene 1 holds the objects the level tests look up by name: Atlas, KeyItem, Level, Pause,
        // CodePanel and others.
        SceneManager.LoadScene(1);
    }

    /// <summary>
    /// The fixer's reference ratio is 16:9. On the default 1920x1080 camera it scales by 1. At
    /// 1440x1080 the factor is (1440/1080)/(16/9) = 1.333/1.778 = 0.75, which gives the 75 and
    /// 56.25 seen in the tests below.
    /// </summary>
    static RatioFixer Fixer()
    {
        var f = Add<RatioFixer>(Node("RF"));
        f.Initialize(16f / 9f);
        return f;
    }

    /// <summary>
    /// Each call gets a fresh fixer and Adjuster, with anchoring turned off and a first delegate
    /// that returns null.
    /// </summary>
    static InteractableObject IO(string n, GameObject p = null, float x = 0)
    {
        var io = Tappable(n, p, x, 10);
        io.anchor = false;
        io.Initialize(() => null, Fixer(), new Adjuster(), null);
        return io;
    }

    static (int, int) Size(string n)
    {
        var w = Play.Get<UIWidget>(n);
        return (w.width, w.height);
    }

    /// <summary>
    /// The paddings of 7 set on the Key sprite must be back at 0 after one frame. The sizes are
    /// then read after the key is taken and after it is selected.
    /// </summary>
    [Fact]
    public void KeyItemStartsWithoutPaddingsAndFitsSlotsAndPresenter()
    {
        Level();
        UISpriteData d = Play.Get<UIAtlas>("Atlas").GetSprite("Key");
        d.paddingLeft = d.paddingRight = d.paddingTop = d.paddingBottom = 7;
        EngineLoop.Frame();
        Assert.Equal(0, d.paddingLeft + d.paddingRight + d.paddingTop + d.paddingBottom);
        Play.TakeKey();
        Assert.Equal((122, 40), Size("Spare1"));
        Assert.Equal((725, 241), Size("ItemPresenter"));
        Play.SelectKey();
        Assert.Equal((145, 48), Size("MainSlot"));
    }

    [Fact]
    public void ItemFitsTallImagesByHeightAndEditorToolsStopAutoResize()
    {
        Play.Start(1);
        var item = Play.Get<Item>("KeyItem");
        // A 100x300 image in a 145x145 frame is limited by its height: the scale is 145/300, so
        // the width is 100*145/300 = 48.3, read as 48, and the height is 145.
        Assert.Equal(new Vector2(48, 145), item.SetSizeIntoFrame(new Vector2(100, 300), new Vector2(145, 145)));
        // This turns autoResize off. That is why the later SetSize leaves the hand-set 300x222 in
        // place.
        item.SetSizeIntoNewFrame();
        Assert.Equal(new Vector2(666, 222), item.presenterSize);
        Assert.False(item.autoResize);
        item.SetSizeToInoutLabels();
        UISprite w = item.sprite;
        // SetSizeToInoutLabels pushes presenterSize onto the sprite and turns it on at depth 22.
        // SetWidgestValuesToItem reads the edited width back and turns the sprite off again.
        Assert.Equal((666, 222, 22, true), (w.width, w.height, w.depth, w.enabled));
        w.width = 300;
        item.SetWidgestValuesToItem();
        Assert.Equal(new Vector2(300, 222), item.presenterSize);
        Assert.False(w.enabled);
        item.SetSize();
        Assert.Equal(new Vector2(300, 222), item.presenterSize);
    }

    /// <summary>
    /// The puzzle has two slots. Digit slot D cycles through states 0..9 with sprites S0..S9, its
    /// correct state is 2, and a tap on it reaches OnPressed through actionsWithoutItem. Label slot
    /// L sits at x 40 and writes into label LL. The puzzle also gets a close collider at (100, 50),
    /// a blocking collider and a fade on the Pz widget.
    /// </summary>
    static CodeEnteringPuzzle2 Code()
    {
        Empty();
        var pz = Node("Pz");
        Add<UIWidget>(pz);
        var d = IO("D", pz);
        var ds = Add<PuzzleStateSlotDigit>(d.gameObject).Set("correctState", 2)
            .Set("states", Enumerable.Range(0, 10).ToList())
            .Set("spriteStateNames", Enumerable.Range(0, 10).Select(i => "S" + i).ToList());
        d.actionsWithoutItem.AddListener(ds.OnPressed);
        var l = IO("L", pz, 40);
        var ls = Add<PuzzleStateSlotLabel>(l.gameObject).Set("label", Label("LL", l.gameObject)).Set("thisIO", l);
        ls.currectState = 1;
        var p = Add<CodeEnteringPuzzle2>(pz).Set("slots", List<PuzzleStateSlot>(ds, ls))
            .Set("closeButtonCollider", Box(Node("Close", null, 100, 50)))
            .Set("blockingCollider", Box(Node("Block"))).Set("fade", Fade(pz, 0, 1));
        EngineLoop.Frame();
        return p;
    }

    [Fact]
    public void TappingSlotsToTheCodeSolvesThePuzzle()
    {
        var p = Code();
        int solved = 0;
        p.onSolved.AddListener(() => solved++);
        Assert.Equal("0", Play.Get<UILabel>("LL").text);
        // Two taps move D from 0 through 1 to 2, its correct state. The puzzle does not solve yet,
        // because L has not been pressed.
        Play.Tap("D");
        Play.Tap("D");
        Assert.Equal("S2", Play.Get<UISprite>("D").spriteName);
        Assert.Equal(0, solved);
        // A press on L shows "1" and solves the puzzle. Solving is checked on each press, not only
        // when D changes.
        Play.Tap("L");
        Assert.Equal("1", Play.Get<UILabel>("LL").text);
        Assert.Equal(1, solved);
    }

    [Fact]
    public void SlotsWrapAfterNineSolveOnEveryLandingAndABaseSlotNeverSolves()
    {
        var p = Code();
        int solved = 0;
        p.onSolved.AddListener(() => solved++);
        Play.Tap("L");
        // D has ten states, so the 12 taps land on 2 at tap 2 and again at tap 12 (9, 0, 1, 2),
        // and each landing solves: two solves.
        for (int i = 0; i < 12; i++) Play.Tap("D");
        Assert.Equal(("S2", 2), (Play.Get<UISprite>("D").spriteName, solved));
        // Ten taps bring L back to the state one tap gave it. D is still 2, so that landing gives
        // the third solve.
        for (int i = 0; i < 10; i++) Play.Tap("L");
        Assert.Equal(("1", 3), (Play.Get<UILabel>("LL").text, solved));
        PuzzleStateSlot b = Add<PuzzleStateSlot>(Node("B"));
        var s = Add<StatesCombinationPuzzle>(Node("S")).Set("slots", List(b));
        s.onSolved.AddListener(() => solved++);
        EngineLoop.Frame();
        // A plain PuzzleStateSlot in a StatesCombinationPuzzle is pressed here and must not raise
        // onSolved, so the count stays 3.
        b.OnPressed();
        Assert.Equal(3, solved);
    }

    [Fact]
    public void EnableDisableAndFinishSwitchCollidersFadeAndEvents()
    {
        var p = Code();
        int on = 0, off = 0;
        p.onEnabled.AddListener(() => on++);
        p.onDisabled.AddListener(() => off++);
        var cols = new[] { "D", "L", "Close", "Block" }.Select(Play.Get<Collider2D>).ToArray();
        var w = Play.Get<UIWidget>("Pz");
        void Check(bool state, float alpha, int ons, int offs)
        {
            // The 0.6 seconds give the fade time to finish before alpha and the four colliders (D,
            // L, Close, Block) are checked.
            Play.Wait(0.6f);
            Assert.All(cols, c => Assert.Equal(state, c.enabled));
            Assert.Equal((alpha, ons, offs), (w.alpha, on, off));
        }
        p.DisablePuzzle();
        Check(false, 0, 0, 1);
        p.EnablePuzzle();
        Check(true, 1, 1, 1);
        // Finishing switches colliders and alpha off like DisablePuzzle, but onDisabled does not
        // fire, so off stays 1.
        p.FinishPuzzle();
        Check(false, 0, 1, 1);
    }

    [Fact]
    public void PuzzleAdjustMovesCloseButtonAndScalesLabelSlots()
    {
        var p = Code();
        p.Adjust(new Vector2(0.5f, 2));
        // Adjust scales each axis on its own: the close button at (100, 50) times (0.5, 2) ends at
        // (50, 100).
        Assert.Equal(new Vector2(50, 100), (Vector2)Play.Find("Close").transform.position);
        Assert.Equal((50, 200), Size("LL"));
        Assert.Equal(new Vector2(20, 20), (Vector2)Play.Find("LL").transform.position);
    }

    [Fact]
    public void TumblersSolveEachTimeTheyLandOnTheCombination()
    {
        Empty();
        // Tumblers start at (false, false) and solve at (true, false). Each SetTumbler call flips
        // one entry.
        var t = Add<TumblersPuzzle>(Node("T")).Set("tumblers", List(false, false)).Set("correctCombination", List(true, false));
        int n = 0;
        t.OnPuzzleSolvedAction.AddListener(() => n++);
        t.SetTumbler(1);
        Assert.Equal(0, n);
        t.SetTumbler(1);
        // The sequence (F,T), then (F,F), then (T,F) reaches the combination, and that landing is
        // the first solve.
        t.SetTumbler(0);
        Assert.Equal(1, n);
        t.SetTumbler(0);
        // Flipping 0 off and on lands on (T,F) again, so it solves a second time. Index 2 is past
        // the two tumblers and throws.
        t.SetTumbler(0);
        Assert.Equal(2, n);
        Assert.Throws<ArgumentOutOfRangeException>(() => t.SetTumbler(2));
    }

    [Fact]
    public void FourThirdsScreenNarrowsTheLevelsCollidersAndWidgets()
    {
        Level();
        // A 1440-wide screen on the 1080 height is 4:3, so widths scale by 0.75: 100 becomes 75.
        // Heights and the 600x600 background keep their size.
        UnityEngine.Camera.main.pixelWidth = 1440;
        EngineLoop.Frame();
        Assert.Equal(new Vector2(75, 100), Play.Get<BoxCollider2D>("CodePanel").size);
        Assert.Equal(new Vector2(75, 100), Play.Get<BoxCollider2D>("InventoryButton").size);
        Assert.Equal((75, 100), Size("Pause"));
        Assert.Equal((600, 600), Size("PauseBackground"));
    }

    [Fact]
    public void RatioFixerOverloadsScaleOnlyTheChosenAxes()
    {
        Empty();
        UnityEngine.Camera.main.pixelWidth = 1440;
        var f = Fixer();
        var b = Box(Node("B"));
        b.offset = new Vector2(8, 4);
        // The two-flag overload scaled only the size's x here, 100 to 75, but both offset axes:
        // (8, 4) became (6, 3).
        f.Adjust(b, false, true);
        Assert.Equal((new Vector2(75, 100), new Vector2(6, 3)), (b.size, b.offset));
        // In the four-flag overload the flags pick size x, size y, offset x and offset y. This
        // call scales size x 75 to 56.25 and offset x 6 to 4.5; the next one scales size y 100 to
        // 75 and offset y 3 to 2.25.
        f.Adjust(b, true, false, true, false);
        Assert.Equal((new Vector2(56.25f, 100), new Vector2(4.5f, 3)), (b.size, b.offset));
        f.Adjust(b, false, true, false, true);
        Assert.Equal((new Vector2(56.25f, 75), new Vector2(4.5f, 2.25f)), (b.size, b.offset));
        var pc = Add<PolygonCollider2D>(Node("P"));
        pc.SetPath(0, new[] { new Vector2(4, 8) });
        f.Adjust(pc, true, false);
        f.Adjust(pc, false, true, false, false);
        // Over the two calls the point (4, 8) is scaled once on each axis, giving (3, 6).
        Assert.Equal(new Vector2(3, 6), pc.GetPath(0)[0]);
        var t = Node("T", null, 40, 20).transform;
        // The flag set to false scales x alone, (40, 20) to (30, 20). The flag set to true then
        // scales both axes, giving (22.5, 15).
        f.Adjust(t, false);
        Assert.Equal(new Vector2(30, 20), (Vector2)t.position);
        f.Adjust(t, true);
        Assert.Equal(new Vector2(22.5f, 15), (Vector2)t.position);
        var w = Add<UIWidget>(Node("W"));
        w.width = 101;
        // 101*0.75 = 75.75 comes out as 75, so the fraction is dropped. The untouched default
        // height of 100 stays 100 until the next call, which gives 75*0.75 = 56.25, read as 56,
        // and 100*0.75 = 75.
        f.Adjust(w);
        Assert.Equal((75, 100), (w.width, w.height));
        f.Adjust(w, true);
        Assert.Equal((56, 75), (w.width, w.height));
    }

    [Fact]
    public void AdjusterScalesByTheGivenSize()
    {
        Empty();
        IAdjuster a = new Adjuster();
        var s = new Vector2(0.5f, 2);
        var b = Box(Node("B"));
        b.offset = new Vector2(8, 4);
        // The Adjuster multiplies by the given size per axis: size (100, 100) to (50, 200) and
        // offset (8, 4) to (4, 8).
        a.Adjust(b, s);
        Assert.Equal((new Vector2(50, 200), new Vector2(4, 8)), (b.size, b.offset));
        var pc = Add<PolygonCollider2D>(Node("P"));
        pc.SetPath(0, new[] { new Vector2(4, 8) });
        a.Adjust(pc, s);
        Assert.Equal(new Vector2(2, 16), pc.GetPath(0)[0]);
        var w = Add<UIWidget>(Node("W"));
        w.width = 101;
        // 101*0.5 = 50.5 is kept as 50, and the height becomes 100*2 = 200.
        a.Adjust(w, s);
        Assert.Equal((50, 200), (w.width, w.height));
    }

    [Fact]
    public void AnimationShowsPicturesInTurnEachAboveTheLastThenFinishesOnce()
    {
        Empty();
        var a = IO("A");
        var b = IO("B");
        var pics = List(new Texture(), new Texture(), new Texture());
        var an = Add<Animation>(Node("An")).Set("pictures", pics).Set("startPicture", a).Set("nextPicture", b);
        int done = 0;
        an.actionsOnFinish.AddListener(() => done++);
        EngineLoop.Frame();
        // The first picture goes on A at once. After 0.6 s the second is on B at depth 1, still
        // fading in. After 0.5 s more the third is back on A at depth 2, so each picture lies
        // above the last.
        an.Play();
        UISprite sa = a.GetComponent<UISprite>(), sb = b.GetComponent<UISprite>();
        Assert.Equal(pics[0], sa.mainTexture);
        Play.Wait(0.6f);
        Assert.Equal((pics[1], 1), (sb.mainTexture, sb.depth));
        Assert.True(sb.alpha < 1);
        Play.Wait(0.5f);
        Assert.Equal((pics[2], 2), (sa.mainTexture, sa.depth));
        Assert.Equal(0, done);
        // The finish event fires once, after the last picture, and B ends disabled.
        Play.Wait(2);
        Assert.Equal(1, done);
        Assert.False(sb.enabled);
    }

    [Fact]
    public void RandomCounterShowsItsDigitsAtIntervalsWithinItsReversedRange()
    {
        Empty();
        var rc = Add<RandomCounter>(Node("RC"));
        rc.label = Label("RL", null);
        rc.digits = new[] { 4, 7 };
        rc.durationMin = 0.3f;
        rc.durationMax = 0.2f;
        var shown = new System.Collections.Generic.List<(int, string)>();
        // The label is cleared each frame, so a non-null text marks a frame where the counter
        // wrote a digit. Over 300 frames only 4 and 7 may appear, and writes must come 10 to 16
        // frames apart, even though durationMin is above durationMax.
        for (int f = 0; f < 300; f++)
        {
            rc.label.text = null;
            EngineLoop.Frame();
            if (rc.label.text != null) shown.Add((f, rc.label.text));
        }
        Assert.Equal(new[] { "4", "7" }, shown.Select(x => x.Item2).Distinct().OrderBy(x => x));
        for (int i = 1; i < shown.Count; i++) Assert.InRange(shown[i].Item1 - shown[i - 1].Item1, 10, 16);
    }

    [Fact]
    public void PositionRestrictionKeepsXBetweenItsBorders()
    {
        Empty();
        var go = Node("PR", null, 0, 30);
        var r = Add<PositionRestriction>(go);
        r.from = -100;
        r.to = 100;
        EngineLoop.Frame();
        // Each pair is a set x and the x kept after one frame: 150 is clamped to 100 and -150 to
        // -100, 50 stays, and y 30 is never changed.
        foreach (var (x, kept) in new[] { (150f, 100f), (-150f, -100f), (50f, 50f) })
        {
            go.transform.localPosition = new Vector3(x, 30, 0);
            EngineLoop.Frame();
            Assert.Equal(new Vector2(kept, 30), (Vector2)go.transform.localPosition);
        }
    }

    [Fact]
    public void LevelRecorderStoresZeroFirstAndOnlyRaisesTheSharedRecord()
    {
        Empty();
        var r = Add<LevelRecorder>(Node("R"));
        r.Initialize();
        // With no stored value, Initialize writes 0 to the LastCompletedLevel key.
        Assert.Equal(0, PlayerPrefs.GetInt("LastCompletedLevel", -1));
        r.SetNewComletedLevel(3);
        // A lower level after a higher one does not lower the record: 3 then 2 leaves 3.
        r.SetNewComletedLevel(2);
        Assert.Equal(3u, GameGlobalSettings.LastCompletedLevel);
        GameGlobalSettings.LastCompletedLevel = 5;
        r.Initialize();
        // Once the shared value is 5, completing level 4 still leaves 5 stored.
        r.SetNewComletedLevel(4);
        Assert.Equal(5, PlayerPrefs.GetInt("LastCompletedLevel"));
    }

    static InteractableArea Area()
    {
        Level();
        // The area is made a child of Level at y -200, with a Panel sprite, a box collider, a tap
        // gesture, fades and KeyItem as its item.
        var go = Node("Area", Play.Find("Level"), 0, -200);
        Sprite(go, "Panel");
        Box(go);
        Add<TapGesture>(go);
        Fades(go);
        var a = Add<InteractableArea>(go);
        a.item = Play.Get<Item>("KeyItem");
        EngineLoop.Frame();
        return a;
    }

    [Fact]
    public void AreaTapRunsItsActionsAndLevelUnloadSwitchesItOff()
    {
        var a = Area();
        int n = 0;
        a.actionsWithoutItem.AddListener(() => n++);
        Assert.True(Play.Tap("Area"));
        Assert.Equal(1, n);
        // Going through Pause, waiting for its fade and then Save and Exit unloads the level, and
        // that must leave the area's collider disabled.
        Play.Tap("Pause");
        Play.Wait(1);
        Play.Tap("SaveAndExitButton");
        Assert.False(Play.Get<Collider2D>("Area").enabled);
    }

    [Fact]
    public void AreaRunsItemActionsOnlyForItsSelectedItemInTheChosenOrder()
    {
        var a = Area();
        string s = "";
        a.actionsWithoutItem.AddListener(() => s += "o");
        a.actionsWithItem.AddListener(() => s += "w");
        a.hintsPasser.Add(new EventDelegate(() => s += "h"));
        Play.Tap("Area");
        Play.TakeKey();
        Play.SelectKey();
        Play.Tap("Area");
        a.withItemFirst = true;
        Play.Tap("Area");
        a.PassHints();
        // Trace: the tap without an item gives "o". With the key selected, the without-item
        // actions run first by default, giving "ow". After withItemFirst the order is "wo", and
        // PassHints adds "h".
        Assert.Equal("oowwoh", s);
    }
}
