/*
 * Sets up a level scene when it starts: each child component is initialized in a fixed order, and
 * each step sits in its own try/catch so a failure is logged and the steps after it still run.
 * Shared interfaces (ratio fixer, adjuster, purchaser, logger) are assigned only after their own
 * initialization succeeds, so later steps receive null if an earlier one threw. Events are then
 * chained for sounds, level unloading, ad-driven re-adjusting, and shop actions that spend or buy
 * coins kept in GameGlobalSettings. Object states and inventory contents are stored in PlayerPrefs
 * under keys built from the level number; they are loaded during Start and saved on save-and-exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Start searches this object's children for InteractableArea, CheckersField and BasePuzzle
/// components, so the level's objects must sit under it in the hierarchy.
/// </summary>
public class SceneBuilder : MonoBehaviour 
{

    [SerializeField] AdvertiesmentManager advertiesmentManager;
    [SerializeField] LocationsManager locationsManager;
    /// <summary>
    /// Set only after locationsManager.Initialize returns without throwing; until then it stays
    /// null.
    /// </summary>
    ILocationsManager iLocationsManager;
    [SerializeField] SoundsManager soundsManager;
    [SerializeField] Logger logger;
    ILogger iLogger;

    [SerializeField] LevelLoader levelLoader;
    [SerializeField] Shop shop;
    [SerializeField] Purchaser purchaser;
    IPurchaser iPurchaser;
    [SerializeField] SaveAndExit saveAndExit;
    [SerializeField] Inventory inventory;
    [SerializeField] ItemPresenter itemPresenter;
    [SerializeField] BackButton backButton;
    [SerializeField] LeftButton leftButton;
    [SerializeField] RightButton rightButton;
    [SerializeField] CoroutineExecuter coroutineExecuter;
    [SerializeField] RatioFixer ratioFixer;
    IRatioFixer iRatioFixer;
    /// <summary>
    /// Created in Start rather than serialized; the same instance is handed to every component that
    /// takes an IAdjuster.
    /// </summary>
    Adjuster adjuster;
    IAdjuster iAdjuster;
    /// <summary>
    /// GatherComponents does not fill this field, so it has to be assigned in the inspector.
    /// </summary>
    [SerializeField] HintsManager hintsManager;


    /// <summary>
    /// Runs from the inspector's context menu and fills the serialized fields with the first
    /// matching component found on this object or its active children; a component that is missing
    /// or inactive leaves its field null.
    /// </summary>
    [ContextMenu("GatherComponents")]
    public void GatherComponents() {
        advertiesmentManager = GetComponentInChildren<AdvertiesmentManager>();
        locationsManager = GetComponentInChildren<LocationsManager>();
        soundsManager = GetComponentInChildren<SoundsManager>();
        logger = GetComponentInChildren<Logger>();
        levelLoader = GetComponentInChildren<LevelLoader>();
        shop = GetComponentInChildren<Shop>();
        saveAndExit = GetComponentInChildren<SaveAndExit>();
        inventory = GetComponentInChildren<Inventory>();
        backButton = GetComponentInChildren<BackButton>();
        leftButton = GetComponentInChildren<LeftButton>();
        rightButton = GetComponentInChildren<RightButton>();
        coroutineExecuter = GetComponentInChildren<CoroutineExecuter>();
        ratioFixer = GetComponentInChildren<RatioFixer>();
        purchaser = GetComponentInChildren<Purchaser>();
        itemPresenter = GetComponentInChildren<ItemPresenter>();
    }

    static bool isFirstInitialization = true;

    void Start() 
    {
        // The logger is set up outside any try block because every later step reports through it;
        // if this call throws, the rest of Start does not run.
        logger.Initialize(() => false);
        logger.PushMessage("Bundle Version Code: " + Application.version, LoggerMessageType.Normal);
        iLogger = logger;
        adjuster = new Adjuster();
        iAdjuster = adjuster;
        // The lambda reads coroutineExecuter at call time, so the advertisement manager and level
        // loader can start coroutines without holding a reference to it.
        Action<System.Collections.IEnumerator> executer = (routine) => coroutineExecuter.Execute(routine);

        try {
            // Runs first among the services because iRatioFixer is passed to the shop,
            // save-and-exit, inventory, locations, areas and buttons below.
            ratioFixer.Initialize(GameGlobalSettings.OriginalRatio);
            iRatioFixer = ratioFixer;
            logger.PushMessage("RatioFixer has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in RatioFixer: " + e.Message, LoggerMessageType.Error);
        }

        try {
            // Must come before the shop, which receives iPurchaser and reads isRemoveAdsBought
            // through a lambda.
            purchaser.Initialize(GameGlobalSettings.Products, logger);
            iPurchaser = purchaser;
            logger.PushMessage("Purchaser has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in Purchaser: " + e.Message, LoggerMessageType.Error);
        }

        try {
            // IsAdsAllowed is passed as a delegate, so the PlayerPrefs flag is read whenever the
            // manager asks rather than once here.
            advertiesmentManager.Initialize(
                GameGlobalSettings.AppodealAppId,
                IsAdsAllowed,
                executer,
                logger,
                false
            );
            logger.PushMessage("AdvertiesmentManager has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in AdvertiesmentManager: " + e.Message, LoggerMessageType.Error);
        }

        try {
            levelLoader.Initialize(executer, iAdjuster);
            logger.PushMessage("LevelLoader has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in LevelLoader: " + e.Message, LoggerMessageType.Error);
        }

        try {
            shop.Initialize(
                () => purchaser.isRemoveAdsBought,
                iRatioFixer, iAdjuster, iPurchaser, iLogger,
                GameGlobalSettings.CoinsCurrentValue, GameGlobalSettings.CoinsPacks
            );
            // coinsCountChanges is a static event, so the shop unsubscribes itself when the level
            // unloads.
            GameGlobalSettings.coinsCountChanges += shop.CoinsCountHandler;    
            logger.PushMessage("Shop has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in Shop: " + e.Message, LoggerMessageType.Error);
        }

        try {
            saveAndExit.Initialize(iRatioFixer, iAdjuster);
            logger.PushMessage("Save&Exit has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in Save&Exit: " + e.Message, LoggerMessageType.Error);
        }

        try {
            itemPresenter.Initialize();
            logger.PushMessage("ItemPresenter has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in ItemPresenter: " + e.Message, LoggerMessageType.Error);
        }

        try {
            inventory.Initialize(iRatioFixer, iAdjuster, iLogger);
            // ItemPresenter is initialized just above, so it is ready when the inventory first
            // forwards an item to show.
            inventory.presentItem += itemPresenter.ShowItem;
            logger.PushMessage("Inventory has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in Inventory: " + e.Message, LoggerMessageType.Error);
        }

        try { 
            // The selected item is supplied as a lambda, so the locations manager always sees the
            // inventory's current selection.
            locationsManager.Initialize(() => inventory.SelectedItem, iRatioFixer, iAdjuster, iLogger);
            iLocationsManager = locationsManager;
            // Only raises the stored progress: with LastCompletedLevel at 5, completing level 3
            // leaves it at 5, while completing level 6 sets it to 6.
            iLocationsManager.levelCompleted += (uint value) =>
            {
                if (value > GameGlobalSettings.LastCompletedLevel) {
                    GameGlobalSettings.LastCompletedLevel = value;
                }
            };
            logger.PushMessage("LocationsManager has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in LocationsManager: " + e.Message, LoggerMessageType.Error);
        }

        try {
            // Must follow the locations manager and inventory setup, because it writes into both
            // and builds its keys from locationsManager.LevelNumber.
            LoadLevelState();
            logger.PushMessage("Level state has been loaded", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in loading level state: " + e.Message, LoggerMessageType.Error);
        }

        try {
            // The true argument includes inactive areas, so areas in locations that are hidden at
            // start are set up as well.
            foreach (InteractableArea area in GetComponentsInChildren<InteractableArea>(true)) {
                area.Initialize(iRatioFixer, levelLoader, advertiesmentManager, iAdjuster, iLogger);
            }
            logger.PushMessage("Interactable areas have been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in interactable areas: " + e.Message, LoggerMessageType.Error);
        }

        // Declared outside the try so the unload and adjusting blocks below can reuse the same
        // three buttons.
        List<MoveButton> buttons = new List<MoveButton>();
        try {
            buttons.Add(backButton);
            buttons.Add(leftButton);
            buttons.Add(rightButton);
            foreach (MoveButton b in buttons)
            {
                b.Initialize(locationsManager.GoToLocation, iRatioFixer, iAdjuster);
            }
            logger.PushMessage("Move buttons has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in Move buttons: " + e.Message, LoggerMessageType.Error);
        }

        try
        {
            hintsManager.Initialize(
                iAdjuster, ratioFixer, inventory, locationsManager, 
                logger, locationsManager.AllLocations
            );
        } 
        catch (Exception e) {
            logger.PushMessage("Error in HintsManager: " + e.Message, LoggerMessageType.Error);
        }

        try {
            soundsManager.Initialize();
            logger.PushMessage("SoundsManager has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in sounds manager: " + e.Message, LoggerMessageType.Error);
        }
        // These sound subscriptions are not wrapped in a try block; a null component here throws
        // out of Start and skips all the wiring that follows.
        hintsManager.hintLaunched += soundsManager.HintActivated;
        inventory.itemPickingUp += soundsManager.PickupItem;
        inventory.itemSelecting += soundsManager.SelectItem;
        saveAndExit.onPausePressed += soundsManager.ButtonPressed;
        saveAndExit.onSaveAndExitPressed += soundsManager.ButtonPressed;
        shop.closeShop += soundsManager.ButtonPressed;
        shop.hintUsed += soundsManager.ButtonPressed;
        shop.offerClicked += soundsManager.ButtonPressed;
        shop.openShop += soundsManager.ButtonPressed;
        shop.plusClicked += soundsManager.ButtonPressed;
        shop.useHintClicked += soundsManager.ButtonPressed;
        shop.goToShopClicked += soundsManager.ButtonPressed;
        // Purchaser.productPurchasedSuccess is static, so this handler and the one added at the
        // end of Start outlive the scene until the next scene's Purchaser.Initialize clears it.
        Purchaser.productPurchasedSuccess += (id, type) => { soundsManager.CoinPurchasingSuccess(); };
        locationsManager.onLocationSwitching += soundsManager.Walk;



        try {
            // Starting a new scene load notifies the ad manager, and the ad manager's
            // interstitial-shown event is what calls LoadSceneAsync, so scene loading goes through
            // the interstitial flow.
            levelLoader.onNewSceneLoading += advertiesmentManager.OnSceneUnloaded;
            advertiesmentManager.onInterstitialShownEvent += levelLoader.LoadSceneAsync;
            levelLoader.onLevelUnloadEvent += shop.OnLevelCompletedHandler;
            levelLoader.onLevelUnloadEvent += saveAndExit.OnLevelCompletedHandler;
            levelLoader.onLevelUnloadEvent += inventory.OnLevelCompletedHandler;
            foreach (InteractableObject io in locationsManager.InteractableObjects) {
                levelLoader.onLevelUnloadEvent += io.OnLevelCompletedHandler;
            }
            foreach (MoveButton mb in buttons) {
                levelLoader.onLevelUnloadEvent += mb.OnLevelCompletedHandler;
            }
            logger.PushMessage("OnLevel finishing subscriptions succeeded", LoggerMessageType.Normal);
            // Completing the level deletes its saved states and items, so replaying it starts
            // fresh; both keys are built from the level number at the moment the handler runs.
            locationsManager.levelCompleted += (arg) => {
                PlayerPrefs.SetString("MainMenuLoadingMode", "TunnelAtStart");
                PlayerPrefs.DeleteKey(LevelStateKey);
                PlayerPrefs.DeleteKey(LevelItemsKey);
            };
            // Added before LoadMainMenu is subscribed to the same event further down; multicast
            // delegates run in subscription order, so the state is saved before the main menu is
            // requested.
            saveAndExit.onSaveAndExitPressed += () => {
                PlayerPrefs.SetString("MainMenuLoadingMode", "WithoutFalling");
                SaveLevelState();
            };
        } catch (Exception e) {
            logger.PushMessage("Error in OnLevel finishing subscriptions: " + e.Message, LoggerMessageType.Error);
        }

        try {
            // Each listed component, slot, object, button, hint step and puzzle gets its own
            // Adjust call when the advertisement manager raises onAdjusting.
            advertiesmentManager.onAdjusting += levelLoader.Adjust;
            advertiesmentManager.onAdjusting += shop.Adjust;
            advertiesmentManager.onAdjusting += saveAndExit.Adjust;
            advertiesmentManager.onAdjusting += inventory.Adjust;
            foreach (InventorySlot s in inventory.Slots)
                advertiesmentManager.onAdjusting += s.Adjust;
            foreach (InteractableObject io in locationsManager.InteractableObjects)
                advertiesmentManager.onAdjusting += io.Adjust;
            foreach (MoveButton b in buttons)
                advertiesmentManager.onAdjusting += b.Adjust;
            foreach (HintStep step in hintsManager.AllSteps)
                advertiesmentManager.onAdjusting += step.Adjust;
            // A CheckersField is optional; the inactive-inclusive search lets levels without one
            // skip this subscription.
            if (GetComponentInChildren<CheckersField>(true) != null) {
                advertiesmentManager.onAdjusting += GetComponentInChildren<CheckersField>(true).Adjust;
            }
            foreach (var puzzle in GetComponentsInChildren<BasePuzzle>(true))            {
                advertiesmentManager.onAdjusting += puzzle.Adjust;
            }
            saveAndExit.onSaveAndExitPressed += levelLoader.LoadMainMenu;
            logger.PushMessage("OnAdjusting subscriptions succeeded", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in OnAdjusting subscriptions: " + e.Message, LoggerMessageType.Error);
        }

        shop.coinsPurchasingAttempt += OnCoinsPurchasingHandler;
        shop.useHintClicked += OnUseHintClickedHandler;
        // Static event: the subscription keeps this SceneBuilder reachable after its scene is
        // unloaded, until the next scene's Purchaser.Initialize clears the event.
        Purchaser.productPurchasedSuccess += OnCoinsPurchasingSuccess;
    }

    /// <summary>
    /// The product ID is the template followed by the coin count; for a value of 100 it is
    /// CoinsProductIdTemplate plus "100". The coins are granted later in OnCoinsPurchasingSuccess.
    /// </summary>
    public void OnCoinsPurchasingHandler(int value) {
        iPurchaser.BuyProduct(GameGlobalSettings.CoinsProductIdTemplate + value.ToString());
        logger.PushMessage("In OnCoinsPurchasingHandler, value = " + value, LoggerMessageType.Normal);
    }

    void TempBuyCoinsHandler(int value) {
        GameGlobalSettings.CoinsCurrentValue += value;
    }

    /// <summary>
    /// A hint is bought only when coins cover SingleHintCost and no hint is running: with 30 coins
    /// and a cost of 20, 10 remain, the shop closes and the hint starts. Otherwise the shop
    /// switches to its second window.
    /// </summary>
    void OnUseHintClickedHandler() {
        if (GameGlobalSettings.CoinsCurrentValue >= GameGlobalSettings.SingleHintCost && !hintsManager.IsActive) {
            GameGlobalSettings.CoinsCurrentValue -= GameGlobalSettings.SingleHintCost;
            shop.CloseShop();
            hintsManager.LaunchHint();
        } else {
            shop.GoToWindow(shop.ShopWindows[1]);
        }
    }

    void OnCoinsPurchasingSuccess(string productId, ProductType type) {
        try {
            logger.PushMessage("In OnCoinsPurchasingSuccess", LoggerMessageType.Normal);
            if (productId == GameGlobalSettings.RemoveAdsID) {
                logger.PushMessage("Error: unexpected remoads buying attempt", LoggerMessageType.Error);
            }
            // Removing the template from the product ID leaves only the coin count, which is
            // parsed and added; this reverses how OnCoinsPurchasingHandler builds the ID.
            int value = Convert.ToInt32(productId.Replace(GameGlobalSettings.CoinsProductIdTemplate, string.Empty));
            logger.PushMessage("Current value: " + GameGlobalSettings.CoinsCurrentValue.ToString(), LoggerMessageType.Normal);
            GameGlobalSettings.CoinsCurrentValue += value;
            // The shop's display is refreshed by hand here in addition to the change made to the
            // global value.
            shop.Coins = GameGlobalSettings.CoinsCurrentValue;
            logger.PushMessage("Becomes: " + GameGlobalSettings.CoinsCurrentValue.ToString(), LoggerMessageType.Normal);
        } catch (Exception) {
            logger.PushMessage("In OnCoinsPurchasingSuccess error", LoggerMessageType.Error);
            // The error is logged and then rethrown, so the purchaser's event invocation still
            // sees the failure.
            throw;
        }
    }

    /// <summary>
    /// The PlayerPrefs keys of this level's saved object states and inventory.
    /// </summary>
    string LevelStateKey {
        // For LevelNumber 3 this gives "LevelState3", and LevelItemsKey gives "LevelItems3", so
        // each level keeps separate saves.
        get { return "LevelState" + locationsManager.LevelNumber; }
    }

    string LevelItemsKey {
        get { return "LevelItems" + locationsManager.LevelNumber; }
    }

    /// <summary>
    /// Keeps the changed objects' states (id:base64 pairs) and the inventory's item IDs under keys
    /// that name the level. It runs before the level unloads, which switches the colliders off.
    /// </summary>
    void SaveLevelState() {
        List<string> states = new List<string>();
        foreach (KeyValuePair<string, byte[]> state in locationsManager.GetState()) {
            states.Add(state.Key + ":" + Convert.ToBase64String(state.Value));
        }
        PlayerPrefs.SetString(LevelStateKey, string.Join(";", states));
        PlayerPrefs.SetString(LevelItemsKey, string.Join(",", inventory.GetItemsInside()));
    }

    void LoadLevelState() {
        Dictionary<string, byte[]> states = new Dictionary<string, byte[]>();
        // The saved string has the form "id:base64;id:base64". A missing key reads as an empty
        // string, and RemoveEmptyEntries then yields an empty dictionary, so SetState still runs.
        foreach (string state in PlayerPrefs.GetString(LevelStateKey).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)) {
            // The split uses the last colon, because Base64 text never contains one while an
            // object ID might.
            int separator = state.LastIndexOf(':');
            states.Add(state.Substring(0, separator), Convert.FromBase64String(state.Substring(separator + 1)));
        }
        locationsManager.SetState(states);

        List<Item> items = new List<Item>();
        foreach (string id in PlayerPrefs.GetString(LevelItemsKey).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
            // Each saved ID is matched against the presenter's item list by comparing it with the
            // item ID's string form.
            items.Add(itemPresenter.items.Find(i => i.ID.ToString() == id));
        }
        inventory.LoadState(items.ToArray());
    }

    /// <summary>
    /// On first use the flag is stored as Convert.ToString(true), which is "True"; later calls
    /// parse the stored text back with Convert.ToBoolean.
    /// </summary>
    public bool IsAdsAllowed() {
        if (String.IsNullOrEmpty(PlayerPrefs.GetString("AdsAllowed"))) {
            PlayerPrefs.SetString("AdsAllowed", Convert.ToString(true));
            return true;
        }
        return Convert.ToBoolean(PlayerPrefs.GetString("AdsAllowed"));
    }

    void OnCoinsPurchasingSuccessSound(string productId) {
        if (soundsManager != null) {

        }
        soundsManager.CoinPurchasingSuccess();
    }
}
