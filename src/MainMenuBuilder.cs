/*
 * Boots the main menu scene. Start initializes logging, ratio fixing, purchasing, ads, level
 * loading, the lobby and sounds, each in its own try block, so one failure is logged and the
 * remaining steps still run. It then wires menu, lobby and store events together, picks an intro
 * from a stored loading mode, and adds click sounds to the buttons. The stored "AdsAllowed"
 * preference links Purchaser and the ad manager: store callbacks write it and IsAdsAllowed reads
 * it. Update raises a private per-frame event that toggles the exit menu from the keyboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class MainMenuBuilder : MonoBehaviour {

    [SerializeField]
    private AdvertiesmentManager advertiesmentManager;

    [SerializeField]
    private LevelLoader levelLoader;

    [SerializeField]
    private Lobby lobby;

    [SerializeField]
    private Purchaser purchaser;
    /// <summary>
    /// Set only if Purchaser.Initialize returns without throwing; otherwise it stays null.
    /// </summary>
    private IPurchaser iPurchaser;

    [SerializeField]
    private Logger logger;
    private ILogger iLogger;

    [SerializeField]
    private SoundsManager soundsManager;

    [SerializeField]
    private CoroutineExecuter coroutineExecuter;

    [SerializeField]
    private RatioFixer ratioFixer;

    #region startMenu

    [Space(10)]
    [SerializeField]
    private GameObject startMenu;

    [SerializeField]
    private UIButton playButton;

    [SerializeField]
    private UIButton removeAdsButton;

    [SerializeField]
    private UIButton moreGamesButton;

    [SerializeField]
    private UIButton faceBookButton;

    #endregion

    #region exitMenu

    [Space(10)]
    [SerializeField]
    private GameObject exitMenu;

    [SerializeField]
    private UIButton cancelButton;

    [SerializeField]
    private UIButton exitButton;

    #endregion

    [SerializeField]
    private UIButton rateButton;

    [SerializeField]
    private SoundButton soundButton;

    [SerializeField]
    private TweenPosition raisingPartTween;

    [SerializeField]
    private TweenPosition fallingPartTween;

    [SerializeField]
    private UIPanel logoWidget;

    [SerializeField]
    private TweenAlpha logoTweenAlpha;

    [SerializeField]
    private UIButton goToGameButton;

    [SerializeField]
    private UIButton closeButton;

    [SerializeField]
    private GameObject bannerRoot;

    /// <summary>
    /// Both are taken by component order from the start menu: the first is replayed when returning
    /// from the lobby, and the second when entering it.
    /// </summary>
    private TweenAlpha startMenuFadeOut;
    private TweenAlpha startMenuFadeIn;

    private Adjuster adjuster;
    private IRatioFixer iRatioFixer;
    private IAdjuster iAdjuster;

    /// <summary>
    /// Editor helper, run from the context menu, that fills the service references from this
    /// object's children; all other serialized references keep their values.
    /// </summary>
    [ContextMenu("GatherComponents")]
    public void GatherComponents() {
        advertiesmentManager = GetComponentInChildren<AdvertiesmentManager>();
        soundsManager = GetComponentInChildren<SoundsManager>();
        logger = GetComponentInChildren<Logger>();
        levelLoader = GetComponentInChildren<LevelLoader>();
        coroutineExecuter = GetComponentInChildren<CoroutineExecuter>();
        ratioFixer = GetComponentInChildren<RatioFixer>();
        purchaser = GetComponentInChildren<Purchaser>();
        lobby = GetComponentInChildren<Lobby>();
    }

    private void Start() {
        // The logger is set up first because every later step reports through it.
        logger.Initialize(() => false);
        logger.PushMessage("Bundle Version Code: " + Application.version, LoggerMessageType.Normal);
        iLogger = logger;

        adjuster = new Adjuster();
        this.iAdjuster = adjuster;

        // Passed to the ads manager and the level loader as their way to run coroutines on the
        // executer.
        Action<IEnumerator> execute = coroutineExecuter.Execute;

        //Execute
        try {
            ratioFixer.Initialize(GameGlobalSettings.OriginalRatio);
            iRatioFixer = ratioFixer;
            logger.PushMessage("RatioFixer has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in RatioFixer: " + e.Message, LoggerMessageType.Error);
        }

        try {
            // Initialize clears Purchaser's static success event, so the subscription further down
            // has to come after this call.
            purchaser.Initialize(GameGlobalSettings.Products, iLogger);
            iPurchaser = purchaser;
            logger.PushMessage("Purchaser has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in Purchaser: " + e.Message, LoggerMessageType.Error);
        }

        try {
            // IsAdsAllowed is passed as a method rather than a value, so the manager reads the
            // stored flag each time it calls it.
            advertiesmentManager.Initialize(
                GameGlobalSettings.AppodealAppId,
                IsAdsAllowed,
                execute,
                logger,
                false
            );
            logger.PushMessage("AdvertiesmentManager has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in AdvertiesmentManager: " + e.Message, LoggerMessageType.Error);
        }

        try {
            levelLoader.Initialize(execute, iAdjuster);
            logger.PushMessage("LevelLoader has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in LevelLoader: " + e.Message, LoggerMessageType.Error);
        }

        try {
            lobby.Initialize(
                GameGlobalSettings.LastCompletedLevel
            );
            logger.PushMessage("Lobby has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in Lobby: " + e.Message, LoggerMessageType.Error);
        }

        //Initialize
        try {
            soundsManager.Initialize();
            logger.PushMessage("SoundsManager has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in sounds manager: " + e.Message, LoggerMessageType.Error);
        }

        try {
            // The button's starting state comes from the sounds manager, so SoundsManager must be
            // initialized before this.
            soundButton.Initialization(soundsManager.SoundsActive);
            logger.PushMessage("Sounds button has been initialized", LoggerMessageType.Normal);
        } catch (Exception e) {
            logger.PushMessage("Error in sound button: " + e.Message, LoggerMessageType.Error);
        }

        //Subscriptions
        try {
            // Everything from here to the catch shares one try block. An exception stops the
            // remaining subscriptions and skips both the intro and the mode reset, while the click
            // sounds after the block still attach.
            startMenuFadeOut = startMenu.GetComponents<TweenAlpha>()[0];
            startMenuFadeIn = startMenu.GetComponents<TweenAlpha>()[1];

            // Ties loading to ads: the loader's onNewSceneLoading calls into the ad manager, and
            // the manager's onInterstitialShownEvent calls the loader's LoadSceneAsync.
            levelLoader.onNewSceneLoading += advertiesmentManager.OnSceneUnloaded;
            advertiesmentManager.onInterstitialShownEvent += levelLoader.LoadSceneAsync; 
            lobby.cameraNumberPressed += (int sceneIndex) => {
                levelLoader.LoadLevel(sceneIndex, 0f);
            };

            // Returning from the lobby re-shows the start menu, replays its first tween from the
            // beginning and hides the lobby.
            lobby.backButtonPressed += () => {
                startMenu.SetActive(true);
                startMenuFadeOut.ResetToBeginning();
                startMenuFadeOut.PlayForward();
                lobby.SetActive(false);
            };

            // The start menu is deactivated only when the tween started by Play finishes, so it
            // stays visible during the transition.
            startMenuFadeIn.onFinished.Add(
                new EventDelegate(() => {
                    startMenu.SetActive(false);
                })
            );
            // MORE GAMES
            moreGamesButton.onClick.Add(
                new EventDelegate(
                    () => {
                        // Opens an external store search link.
                        Application.OpenURL(
                            "market://search?q=meltevio%20developers%20games&c=apps&hl=eng"
                        );
                    }
                )
            );

            // RATE
            rateButton.onClick.Add(
                new EventDelegate(
                    () => {
                       Application.OpenURL(
                            "market://details?id=com.meltevio.prison_break_zombies"
                        );
                    }
                )
            );

            // FACEBOOK
            faceBookButton.onClick.Add(
                new EventDelegate(
                    () => {
                        Application.OpenURL("https://www.facebook.com/melteviogames/");
                    }
                )
            );

            // PLAY
            playButton.onClick.Add(
                new EventDelegate(
                    () => {
                        // Play shows the lobby and restarts the second start-menu tween; the
                        // finish handler above then deactivates the start menu.
                        lobby.SetActive(true);
                        startMenuFadeIn.ResetToBeginning();
                        startMenuFadeIn.PlayForward();
                    }
                )
            );

            // Exit menu
            cancelButton.onClick.Add(
                new EventDelegate(
                    () => {
                        exitMenu.SetActive(false);
                    }
                )
            );

            // EXIT
            exitButton.onClick.Add(
                new EventDelegate(
                    () => {
                        Application.Quit();
                    }
                )
            );

            // Raised every frame from Update.
            updateEvent += ExitMenuAcivateHandler;
            soundButton.buttonPressed += OnSoundButtonPressedHandler;

            // The purchase action is attached only while ads are still allowed. Once the flag is
            // false, this button only plays the click sound added below.
            if (IsAdsAllowed()) {

                removeAdsButton.onClick.Add(
                    new EventDelegate(
                        () => {
                            try {
                                // Failures here are only logged; BuyProduct itself logs and
                                // returns when the store is not ready.
                                purchaser.BuyProduct(GameGlobalSettings.RemoveAdsID);
                            } catch (Exception) {
                                logger.PushMessage("Error in buying removeads attempt", LoggerMessageType.Normal);
                            }
                        }
                    )
                );
            }

            // This is a static event, and it is subscribed after purchaser.Initialize has reset
            // it, so this handler is kept.
            Purchaser.productPurchasedSuccess += OnPurchasingSuccessHandler;

            // When the store reports that it is initialized, the ads flag is rewritten from the
            // receipt: "False" if remove-ads is owned, "True" otherwise. If a store controller
            // already existed, Initialize does not start purchasing again, so this call does not
            // lead here.
            purchaser.onInitializingPassed += () => {
                PlayerPrefs.SetString("AdsAllowed", Convert.ToString(!purchaser.IsProductBought(GameGlobalSettings.RemoveAdsID)));
            };

            // A key that has never been set matches no named case and takes the default branch.
            string loadingMode = PlayerPrefs.GetString("MainMenuLoadingMode");
            switch(loadingMode) { 
                // Skips the intro animation and starts the background sound immediately.
                case "WithoutFalling":
                    soundsManager.BackGoundLaunch();
                    logger.PushMessage("WithoutFalling => " + loadingMode, LoggerMessageType.Normal);
                    break;
                // Opens directly into the lobby with the start menu hidden.
                case "TunnelAtStart":
                    startMenu.SetActive(false);
                    lobby.SetActive(true);
                    soundsManager.BackGoundLaunch();
                    logger.PushMessage("TunnelAtStart => " + loadingMode, LoggerMessageType.Normal);
                    break;
                // Any unmatched value, as well as WithFalling, plays both intro tweens and the
                // logo fade, and starts the background sound when the logo fade finishes.
                default:
                case "WithFalling":
                    fallingPartTween.ResetToBeginning();
                    fallingPartTween.PlayForward();

                    raisingPartTween.ResetToBeginning();
                    raisingPartTween.PlayForward();

                    logoWidget.alpha = 1;
                    logoTweenAlpha.PlayForward();

                    // Sound effect "Underwater"
                    logoTweenAlpha.onFinished.Add(
                        new EventDelegate(() => {
                            soundsManager.BackGoundLaunch();
                        })
                    );
                    logger.PushMessage("WithFalling of default => " + loadingMode, LoggerMessageType.Normal);
                    break;
            }

            // Writes the default back, so a mode set before this scene loads applies to that one
            // load only unless it is set again.
            PlayerPrefs.SetString("MainMenuLoadingMode", "WithFalling");
        } catch (Exception e) {
            logger.PushMessage("Error in signing, reason: " + e.Message, LoggerMessageType.Error);
        }

        // Sound effect "Button"
        soundButton.buttonPressed += soundsManager.ButtonPressed;

        // The click sounds are added outside the try block, so the buttons still play them even if
        // the wiring above failed.
        rateButton.onClick.Add(
            new EventDelegate(
                () => {
                    soundsManager.ButtonPressed();
                }
            )
        );

        exitButton.onClick.Add(
            new EventDelegate(
                () => {
                    soundsManager.ButtonPressed();
                }
            )
        );

        cancelButton.onClick.Add(
            new EventDelegate(
                () => {
                    soundsManager.ButtonPressed();
                }
            )
        );

        playButton.onClick.Add(
            new EventDelegate(
                () => {
                    soundsManager.ButtonPressed();
                }
            )
        );

        removeAdsButton.onClick.Add(
            new EventDelegate(
                () => {
                    soundsManager.ButtonPressed();
                }
            )
        );

        faceBookButton.onClick.Add(
            new EventDelegate(
                () => {
                    soundsManager.ButtonPressed();
                }
            )
        );

        moreGamesButton.onClick.Add(
            new EventDelegate(
                () => {
                    soundsManager.ButtonPressed();
                }
            )
        );

        // Lobby buttons get the same click sound through their events.
        lobby.backButtonPressed += () => {
            soundsManager.ButtonPressed();
        };

        lobby.leftButtonPressed += () => {
            soundsManager.ButtonPressed();
        };

        lobby.rightButtonPressed += () => {
            soundsManager.ButtonPressed();
        };

        // The flag is static, so it stays false across later loads of this scene and the message
        // is logged only on the first Start of the running app.
        if(isFirstInitialization) {
            Debug.Log("isFirstInitialization is " + isFirstInitialization);
        }

        isFirstInitialization = false;
    }

    /// <summary>
    /// Callback for completed purchases in the main menu. Any product other than remove-ads is
    /// logged and rejected with an ArgumentException, which propagates into
    /// Purchaser.ProcessPurchase. Remove-ads stores "False" in the ads flag.
    /// </summary>
    private void OnPurchasingSuccessHandler(string productId, ProductType type) {
        if(productId != GameGlobalSettings.RemoveAdsID) {
            logger.PushMessage("Error: unexpected buying attemp in main scene", LoggerMessageType.Normal);
            throw new ArgumentException();
        }

        PlayerPrefs.SetString("AdsAllowed", Convert.ToString(false));

        logger.PushMessage("Remove ads has just been bought", LoggerMessageType.Normal);
    }

    /// <summary>
    /// When the flag is unset, this stores "True" and returns true, so a fresh install allows ads;
    /// otherwise it parses the stored text with Convert.ToBoolean.
    /// </summary>
    public bool IsAdsAllowed() {
        if(string.IsNullOrEmpty( PlayerPrefs.GetString("AdsAllowed") ) ) {
            PlayerPrefs.SetString("AdsAllowed", Convert.ToString(true));
            return true;
        }

        return Convert.ToBoolean(
            PlayerPrefs.GetString("AdsAllowed")
        );
    }

    /// <summary>
    /// Backspace or Escape flips the exit menu's active state, so a second press closes it again.
    /// </summary>
    private void ExitMenuAcivateHandler(object sender, EventArgs e) {
        if (Input.GetKeyDown(KeyCode.Backspace) || Input.GetKeyDown(KeyCode.Escape)) {
            exitMenu.SetActive(!exitMenu.activeSelf);
        }
    }

    /// <summary>
    /// Toggles sound in the manager, then mirrors the new value onto the button.
    /// </summary>
    private void OnSoundButtonPressedHandler() {
        soundsManager.SoundsActive = !soundsManager.SoundsActive;
        soundButton.SoundButtonState = soundsManager.SoundsActive;
    }

    private void Update() {
        updateEvent(this, null);
    }

    /// <summary>
    /// For debug purpose
    /// </summary>
    [ContextMenu("ResetFirstLaunch")]
    public void ResetFirstLaunch() {
        PlayerPrefs.DeleteKey("FirstLaunch");
    }

    /// <summary>
    /// For debug purpose
    /// </summary>
    [ContextMenu("ResetMainMenuLoadingMode")]
    public void ResetMainMenuLoadingMode() {
        // With the key deleted, the next Start takes the default intro.
        PlayerPrefs.DeleteKey("MainMenuLoadingMode");
    }

    /// <summary>
    /// Starts with an empty handler so Update can raise it before Start subscribes.
    /// </summary>
    private event EventHandler updateEvent = (a, b) => { };

    private static bool isFirstInitialization = true;
}
