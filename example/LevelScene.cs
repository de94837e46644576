/*
 * Builds one level in code: a camera, a root holding SceneBuilder, three linked locations, the
 * interface services and the hint steps, and then wires their events. Tapping the panel opens the
 * close-up and turns on the digit buttons, and each button passes its digit to the puzzle. Solving
 * the puzzle reveals the key, tapping the key puts the key item in the inventory, and using that
 * item on the door completes the level and loads the main menu. The hint steps reuse the positions
 * of the objects they mark and the Code constant, so moving an object or changing the code means
 * changing its hint as well. Event wiring comes last because its listeners refer to objects built
 * earlier.
 */
using TouchScript.Gestures;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Build indexes 1 to 3, levels 1 to 3, share one layout: a cell, a corridor to its right with the
/// locked door, and a close-up of the code panel (back to the cell) whose code reveals the key.
/// Everything is under SceneBuilder.
/// </summary>
public static class LevelScene
{
    /// <summary>
    /// This is both the puzzle's correct code and the source of the hint digits. Each character
    /// must be a digit from 1 to 4, because Hints places digit d's label at x = 200 * d - 500, over
    /// the matching button, and only four buttons exist.
    /// </summary>
    public const string Code = "4213";

    /// <summary>
    /// The level number reaches LocationsManager's levelNumber; Program registers this method for
    /// levels 1 to 3.
    /// </summary>
    public static void Build(uint level)
    {
        // The camera comes first and is tagged MainCamera, which Program.Show reads through
        // Camera.main.
        Camera();
        GameObject root = Node("Level");
        SceneBuilder builder = Add<SceneBuilder>(root);
        // The atlas is kept because the key item's sprite below is the only one here that is given
        // it explicitly.
        UIAtlas atlas = Atlas(root);

        // Locations
        GameObject screen = Node("Screen", root);
        Add<UIPanel>(screen);
        GameObject locationsObject = Node("Locations", screen);
        locationsObject.tag = "LocationsManager";
        // Set returns the component, so the result can be stored and further Set calls can be
        // chained.
        LocationsManager locations = Add<LocationsManager>(locationsObject).Set("levelNumber", level);
        Location cell = Room("Cell", locationsObject);
        Location corridor = Room("Corridor", locationsObject);
        Location closeUp = Room("CodePanelView", locationsObject);
        // The cell and corridor link both ways, and the close-up only links back to the cell. The
        // close-up is entered only through the panel's tap listener further down.
        cell.right = corridor;
        corridor.left = cell;
        closeUp.back = cell;
        // The level starts in the cell.
        locations.Set("currentLocation", cell);

        // The panel sits at (-300, 0), which is where TapPanelStep puts its hint circle.
        InteractableObject codePanel = Tappable("CodePanel", cell.gameObject, -300, 0);
        InteractableObject door = Tappable("Door", corridor.gameObject, 0, 0, "Door");
        // The key sits at (300, 200), which is where TakeKeyStep puts its circle.
        InteractableObject key = Tappable("KeyObject", closeUp.gameObject, 300, 200, "Key");
        // Both lines hide the key and make it untappable until the puzzle's onSolved listeners
        // fade it and re-enable its colliders.
        key.GetComponent<UISprite>().alpha = 0;
        key.GetComponent<Collider2D>().enabled = false;
        CodeEnteringPuzzle puzzle = Add<CodeEnteringPuzzle>(Node("CodePuzzle", closeUp.gameObject));
        puzzle.correctCode = Code;
        puzzle.label = Label("CodeLabel", closeUp.gameObject, "", 0, 200);
        // A two-second 0-to-1 fade on the code label is handed to the puzzle as its reset effect.
        puzzle.onReset = Fade(puzzle.label.gameObject, 0, 1, 2f);
        for (int digit = 1; digit <= 4; digit++)
        {
            // Copying the digit gives each listener its own value. The for loop shares one
            // variable, so capturing digit directly would make every button send "5".
            string symbol = digit.ToString();
            // x = 200 * digit - 500 gives -300, -100, 100 and 300 for digits 1 to 4, all at y =
            // -100.
            InteractableObject button = Tappable("Digit" + digit, closeUp.gameObject, 200 * digit - 500, -100, "Button");
            button.actionsWithoutItem.AddListener(() => puzzle.EnterSymbol(symbol));
            puzzle.buttons.Add(button);
        }
        // The close-up's only puzzle is this one.
        closeUp.puzzles = new BasePuzzle[] { puzzle };

        // Items
        GameObject items = Node("Items", root);
        GameObject keyItemObject = Node("KeyItem", items);
        UISprite keySprite = Sprite(keyItemObject, "Key");
        keySprite.atlas = atlas;
        keySprite.enabled = false;
        // The key item's instanceID is 1, a uint.
        Item keyItem = Add<Item>(keyItemObject).Set("instanceID", 1u);
        // The door is given the key item as its required item; its actionsWithItem listeners are
        // wired below.
        door.Set("requaredItem", keyItem);

        // Interface
        GameObject presenterObject = Node("ItemPresenter", root);
        // The presenter's 725 by 365 background starts transparent.
        Sprite(presenterObject, "Background", 725, 365).alpha = 0;
        Fades(presenterObject);
        Inventory inventory = Inventory(root);
        Shop shop = Shop(root);
        SaveAndExit saveAndExit = SaveAndExit(root);
        // The two hints come back through out parameters because the puzzle and the door finish
        // them below.
        HintsManager hints = Hints(root, cell, corridor, closeUp, keyItem, out Hint codeHint, out Hint keyHint);
        LevelLoader loader = Loader(root);

        // Each Set fills one SceneBuilder reference. The back and left move buttons get a null
        // destination, which turns on their disableAfterStart, while the right button leads to the
        // corridor.
        builder
            .Set("advertiesmentManager", Ads(root))
            .Set("locationsManager", locations)
            .Set("soundsManager", Sounds(root))
            .Set("logger", Logger(root))
            .Set("levelLoader", loader)
            .Set("shop", shop)
            .Set("purchaser", Add<Purchaser>(Node("Purchaser", root)))
            .Set("saveAndExit", saveAndExit)
            .Set("inventory", inventory)
            .Set("itemPresenter", Add<ItemPresenter>(presenterObject))
            .Set("backButton", MoveButton<BackButton>("Back", root, 0, -450, null))
            .Set("leftButton", MoveButton<LeftButton>("Left", root, -850, 0, null))
            .Set("rightButton", MoveButton<RightButton>("Right", root, 850, 0, corridor))
            .Set("coroutineExecuter", Add<CoroutineExecuter>(Node("Coroutines", root)))
            .Set("ratioFixer", Add<RatioFixer>(Node("RatioFixer", root)))
            .Set("hintsManager", hints);

        // What the scene's events call
        codePanel.actionsWithoutItem.AddListener(() =>
        {
            // Moving to the close-up and enabling the digit buttons' colliders happen together, so
            // the buttons only take taps once the close-up is reached.
            locations.GoToLocation(closeUp);
            puzzle.buttons.ForEach(b => b.EnableColliders());
        });
        // The onSolved listeners run in the order added: deactivate the puzzle, fade the key,
        // enable its collider, and finish the code hint.
        puzzle.onSolved.AddListener(() => puzzle.SetActivePuzzle(false));
        puzzle.onSolved.AddListener(key.FadeOut);
        puzzle.onSolved.AddListener(key.EnableColliders);
        puzzle.onSolved.AddListener(codeHint.FinishHint);
        // On a key tap, the item is picked up, the key fades, its collider goes off, and the
        // panel's collider goes off too, so the close-up cannot be reopened.
        key.actionsWithoutItem.AddListener(() => inventory.PickUpItem(keyItem));
        key.actionsWithoutItem.AddListener(key.FadeIn);
        key.actionsWithoutItem.AddListener(key.DisableCollider);
        key.actionsWithoutItem.AddListener(codePanel.DisableCollider);
        // When the door is used with the item, its listeners run in this order: consume the item,
        // fade the door, complete the level, finish the key hint, and load the main menu.
        door.actionsWithItem.AddListener(inventory.UseAndDestroyItem);
        door.actionsWithItem.AddListener(door.FadeIn);
        door.actionsWithItem.AddListener(locations.CompleteLevel);
        door.actionsWithItem.AddListener(keyHint.FinishHint);
        door.actionsWithItem.AddListener(loader.LoadMainMenu);
    }

    /// <summary>
    /// A location is a widget with the show-then-hide fade pair and a Location component.
    /// </summary>
    private static Location Room(string name, GameObject parent)
    {
        GameObject go = Node(name, parent);
        Add<UIWidget>(go);
        Fades(go);
        return Add<Location>(go);
    }

    /// <summary>
    /// A move button is a tappable sprite at (x, y). A null destination sets disableAfterStart.
    /// </summary>
    private static T MoveButton<T>(string name, GameObject parent, float x, float y, Location destination) where T : MoveButton, new()
    {
        GameObject go = Node(name, parent, x, y);
        Sprite(go, "Button");
        Box(go);
        Add<TapGesture>(go);
        Fades(go);
        T button = Add<T>(go);
        button.destination = destination;
        button.disableAfterStart = destination == null;
        return button;
    }

    /// <summary>
    /// Spares sit below the screen and rise by the first tween, fall by the second. Up, they are at
    /// the origin, so the slots' local places are the hint pointer's frame.
    /// </summary>
    private static Inventory Inventory(GameObject root)
    {
        // The inventory button at (850, -450) gets a 1-to-0.5 fade and then a 0.5-to-1 fade.
        GameObject go = Node("Inventory", root);
        Inventory inventory = Add<Inventory>(go);
        GameObject button = Node("InventoryButton", go, 850, -450);
        Sprite(button, "Button");
        Box(button);
        Add<TapGesture>(button);
        Fade(button, 1, 0.5f);
        Fade(button, 0.5f, 1);
        inventory.inventoryButton = button;

        GameObject mainSlot = Node("MainSlot", go, 700, -450);
        Sprite(mainSlot, "Button");
        Box(mainSlot);
        // The main slot at (700, -450) carries two tap gestures.
        Taps(mainSlot, 2);

        // The spares start at down, (0, -400). Their three position tweens go down to up, up to
        // down, and down to up again.
        Vector3 down = new Vector3(0, -400, 0), up = Vector3.zero;
        GameObject spares = Node("Spares", go, down.x, down.y);
        Move(spares, down, up);
        Move(spares, up, down);
        Move(spares, down, up);
        var slots = new InventorySlot[4];
        for (int i = 0; i < slots.Length; i++)
        {
            // Slot x = 200 * i - 300 gives -300, -100, 100 and 300, at y = -300 inside the spares;
            // their colliders start off.
            GameObject slot = Node("Spare" + (i + 1), spares, 200 * i - 300, -300);
            Sprite(slot, "Button");
            Box(slot).enabled = false;
            Taps(slot, 2);
            slots[i] = Add<InventorySlot>(slot);
        }
        // The main slot and the four spare slots are handed to the inventory.
        return inventory.Set("mainSlot", Add<MainSlot>(mainSlot)).Set("spares", slots);
    }

    private static Shop Shop(GameObject root)
    {
        GameObject go = Node("Shop", root);
        GameObject panel = Node("ShopPanel", go);
        GameObject hintWindow = Node("HintWindow", panel);
        GameObject noCoinsWindow = Node("NoCoinsWindow", panel);
        GameObject offersWindow = Node("OffersWindow", panel);
        // There is one offer button per coins pack, with x = 300 * i - 300. With the packs 100,
        // 500 and 1000, this gives Offer100 at -300, Offer500 at 0 and Offer1000 at 300.
        var offers = List<UIButton>();
        for (int i = 0; i < GameGlobalSettings.CoinsPacks.Length; i++)
        {
            offers.Add(Button("Offer" + GameGlobalSettings.CoinsPacks[i], offersWindow, 300 * i - 300, 0));
        }
        // The window list order is hint, no coins, offers.
        return Add<Shop>(go)
            .Set("shopPanel", panel)
            .Set("shopWindows", List(hintWindow, noCoinsWindow, offersWindow))
            .Set("coinsLabel", Label("Coins", go, "", -650, 450))
            .Set("shopButton", Button("ShopButton", go, -850, 450))
            .Set("plusButton", Button("Plus", go, -500, 450))
            .Set("closeButton", Button("CloseShop", panel, 400, 300))
            .Set("useHintButton", Button("UseHint", hintWindow, 0, 0))
            .Set("goToShopButton", Button("GoToShop", noCoinsWindow, 0, 0))
            .Set("offerButtons", offers);
    }

    /// <summary>The pause button drops the menu in by the first tween and lifts it by the second.</summary>
    private static SaveAndExit SaveAndExit(GameObject root)
    {
        GameObject go = Node("SaveAndExit", root);
        SaveAndExit saveAndExit = Add<SaveAndExit>(go);
        // The pause button's click calls OnPausePress.
        UIButton pause = Button("Pause", go, 850, 450, saveAndExit.OnPausePress);
        // The menu is parked 1080 units up, which is a full screen height at the 1920 by 1080 size
        // used by the blocker.
        Vector3 hidden = new Vector3(0, 1080, 0);
        GameObject menu = Node("PauseMenu", go, hidden.x, hidden.y);
        saveAndExit.saveAndExitWidget = Add<UIWidget>(menu);
        Move(menu, hidden, Vector3.zero);
        Move(menu, Vector3.zero, hidden);
        saveAndExit.saveAndExitButton = Button("SaveAndExitButton", menu, 0, 0);
        saveAndExit.backgound = Sprite(Node("PauseBackground", menu), "Background", 800, 600);
        saveAndExit.pause = pause.GetComponent<UIWidget>();
        saveAndExit.pauseCollider = pause.GetComponent<Collider2D>();
        // The full-screen blocker starts disabled.
        saveAndExit.blockingCollider = Box(Node("PauseBlocker", go), 1920, 1080);
        saveAndExit.blockingCollider.enabled = false;
        return saveAndExit;
    }

    /// <summary>
    /// Two hints: the code (mark the panel, then show the digits) and the key (mark it, then the
    /// door, which needs the key selected). Elsewhere the default step marks the back button.
    /// </summary>
    private static HintsManager Hints(GameObject root, Location cell, Location corridor, Location closeUp, Item keyItem, out Hint codeHint, out Hint keyHint)
    {
        GameObject go = Node("Hints", root);
        HintsManager hints = Add<HintsManager>(go);
        // autoGathering is switched on for the hints manager.
        hints.autoGathering = true;
        codeHint = Add<Hint>(Node("CodeHint", go));
        keyHint = Add<Hint>(Node("KeyHint", go));

        GameObject enterCode = Node("EnterCodeStep", go);
        var digits = List<HintEffect>();
        for (int i = 0; i < Code.Length; i++)
        {
            // Each label shows one code character, placed over that digit's button. For "4213":
            // '4' goes to x = 300, '2' to -100, '1' to -300 and '3' to 100, all at y = -100.
            UILabel digit = Label("CodeDigit" + (i + 1), enterCode, Code.Substring(i, 1), 200 * (Code[i] - '0') - 500, -100);
            digit.alpha = 0;
            Fade(digit.gameObject, 0, 1);
            digits.Add(Add<DigitEffect>(digit.gameObject).Set("digit", digit));
        }
        Add<MultipleHintsEffect>(enterCode).Set("pointers", digits);
        // GetComponent here finds the effect added just above, since the digit effects sit on
        // child objects.
        HintStep enterCodeStep = Add<HintStep>(enterCode).Set("location", closeUp).Set("hintEffect", enterCode.GetComponent<HintEffect>());

        // The code hint marks the panel in the cell, then shows the digits in the close-up.
        codeHint.Set("startSteps", List(Step("TapPanelStep", go, -300, 0, cell), enterCodeStep));
        HintStep doorStep = Step("OpenDoorStep", go, 0, 0, corridor);
        // The door step asks for the key item.
        doorStep.requaredItem = keyItem;
        // The key hint marks the key in the close-up at (300, 200), then the door.
        keyHint.Set("startSteps", List(Step("TakeKeyStep", go, 300, 200, closeUp), doorStep));
        // The default step sits at (0, -450), the back button's position, with no location.
        hints.backButton = Step("DefaultStep", go, 0, -450, null);

        GameObject pointer = Node("InventoryPointer", go);
        // The step prefab is created inactive under the root, carrying a circle and a HintStep
        // that uses it.
        GameObject prefab = Node("StepPrefab", root, active: false);
        Circle(prefab);
        Add<HintStep>(prefab).Set("hintEffect", prefab.GetComponent<CircleEffect>());
        return hints
            .Set("inventoryPointer", Add<InventoryPointer>(pointer).Set("pointer", Circle(Node("PointerCircle", pointer))))
            .Set("stepPrefab", prefab);
    }

    private static HintStep Step(string name, GameObject parent, float x, float y, Location location)
    {
        GameObject go = Node(name, parent, x, y);
        // A step is a hint circle at (x, y), tied to a location.
        return Add<HintStep>(go).Set("location", location).Set("hintEffect", Circle(go));
    }

    private static CircleEffect Circle(GameObject go)
    {
        // The circle starts transparent with a 0-to-1 fade. CircleEffect.Initialize later reads
        // this sprite as its UIWidget and this fade as its TweenAlpha.
        Sprite(go, "Circle").alpha = 0;
        Fade(go, 0, 1);
        return Add<CircleEffect>(go);
    }
}
