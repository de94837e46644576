/*
 * Runs Appodeal banner and interstitial ads for a scene, and shrinks the main camera viewport to
 * newRect while a banner is shown. Initialize must run first: it stores the logger, the
 * ads-allowed check and a coroutine runner, configures the SDK once per process, registers this
 * object for SDK callbacks and publishes it as Instance. isAdjusted records whether the viewport
 * is shrunk. Each place that switches it raises onAdjusting with newRect's size or its reciprocal,
 * so subscribers can rescale their content to match. Outside the scene named MainMenu, the banner
 * is shown at once, by a polling coroutine, or from the banner-loaded callback.
 */
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;
using System;
using System.Collections;
using UnityEngine;

public class AdvertiesmentManager : MonoBehaviour, IBannerAdListener, IInterstitialAdListener
{
    #region Dispacher Events
    /// <summary>
    /// Events start with empty delegates so they can be raised without a null check; updateEvent is
    /// raised once per frame by Update.
    /// </summary>
    public event EventHandler updateEvent = delegate {};

    public event Action<Vector2> onAdjusting = delegate { };

    public event Action onInterstitialShownEvent = delegate { };
    #endregion Dispacher Events

    #region Local settings
    /// <summary>
    /// Normalized viewport rectangle (0 to 1 on each axis) given to Camera.main while a banner is
    /// shown; its size also becomes CameraWHMultipliers.
    /// </summary>
    [SerializeField]
    private Rect newRect;

    [Space(10f)]
    [SerializeField]
    private Camera bannerCamera;

    [Space(10f)]
    public float firstConnectionCheckingTimeDelay = 1f;

    public float connectionCheckingTimeDelay = 20f;

    [Space(10f)]
    public bool showInterstitial = true;

    public bool showBanner = true;

    public bool pressSpaceToAdjust = true;
    #endregion Local settings

    #region Global settings
    /// <summary>
    /// Static, so it persists across manager instances; SDK setup in Initialize runs only on the
    /// first successful call in the process.
    /// </summary>
    private static bool isInitialiazedGlobal;
    private static bool showInterstitialGlobal = true;
    private static bool showBannerGlobal = true;
    #endregion Global settings

    #region Local operation fields
    /// <summary>
    /// Blocks a second Initialize on the same instance; it is set only at the end of a successful
    /// run.
    /// </summary>
    private bool isInitializedLocal;
    private bool isBannerShown;
    private bool isAdjusted;

    private Camera mainCamera;

    private string bannerID;
    private string interstitialID;
    private string appID;
    #endregion Local operation fields

    #region Access and Consts operation fields
    /// <summary>
    /// Allows ads until Initialize replaces it with the caller's check.
    /// </summary>
    private Func<bool> adsAllowed =
            delegate
            {
                return true;
            };

    private Action<IEnumerator> coroutineExecuter;

    private ILogger logger;
    #endregion Access and Consts operation fields

    #region Public properties
    /// <summary>
    /// Copied from newRect.size; for example, a size of (1, 0.9) is sent as is when shrinking and
    /// as (1, 1.111…) when restoring, so the two scalings cancel.
    /// </summary>
    public Vector2 CameraWHMultipliers { get; private set; }
    #endregion Public properties

    #region Singleton instance
    public static AdvertiesmentManager Instance { get; private set; }
    #endregion singleton instance

    private void Start()
    {
    }

    public void Initialize(string appodealAppId, Func<bool> adsAllowed, Action<IEnumerator> coroutineExecuter, ILogger logger, bool isTest = false)
    {
        if (isInitializedLocal) { return; }
        //  Initialize
        this.logger = logger;
        this.adsAllowed = adsAllowed;
        this.coroutineExecuter = coroutineExecuter;
        mainCamera = Camera.main;

        // When ads are not allowed, this returns with the logger and delegates stored but without
        // setting Instance or isInitializedLocal, so a later call can try again.
        if (!this.adsAllowed() || isInitializedLocal) { logger.PushMessage("Ads are not allowed", LoggerMessageType.Normal); logger.PushMessage("adsAllowed() is: " + this.adsAllowed(), LoggerMessageType.Normal); return; }
        // The connection logger is started through the caller's coroutine runner, not through this
        // component.
        coroutineExecuter(InternetConnectionStatusChecker());
        logger.PushMessage("Ads are allowed", LoggerMessageType.Normal);
        CameraWHMultipliers = newRect.size;
        //  Initialize advertisement
        logger.PushMessage("IsInitializedGlobal value is: " + isInitialiazedGlobal, LoggerMessageType.Normal);
        if (!isInitialiazedGlobal)
        {
            Appodeal.disableLocationPermissionCheck();
            Appodeal.setSmartBanners(true);
            Appodeal.setBannerAnimation(false);
            Appodeal.setChildDirectedTreatment(false);
            Appodeal.muteVideosIfCallsMuted(true);
            Appodeal.setAutoCache(Appodeal.INTERSTITIAL | Appodeal.BANNER | Appodeal.BANNER_VIEW, true);
            Appodeal.initialize(appodealAppId, Appodeal.INTERSTITIAL | Appodeal.BANNER | Appodeal.BANNER_VIEW); // initialize Appodeal

            logger.PushMessage("Adv Line 180", LoggerMessageType.Normal);
            isInitialiazedGlobal = true;
        }
        logger.PushMessage("Adv Line 184", LoggerMessageType.Normal);
        // Callbacks are registered on every initialized instance, so SDK events go to the most
        // recently initialized manager.
        Appodeal.setInterstitialCallbacks(this);
        Appodeal.setBannerCallbacks(this);

        //  AdjustCamera after scene loaded
        if(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu" && Appodeal.isLoaded(Appodeal.BANNER_VIEW))
        {
            logger.PushMessage("Adv Line 190", LoggerMessageType.Normal);

            StartCoroutine(DelayedInvoke(delegate
            {
                onAdjusting(CameraWHMultipliers);
                AdjustCamera(newRect);
            }, 1f));
            isAdjusted = true;
            Appodeal.showBannerView(Appodeal.BANNER_BOTTOM, -1, "banner_view");
            logger.PushMessage("Adv Line 204", LoggerMessageType.Normal);
        }
        else
        {
            // Otherwise the conditions are polled every 2 seconds, up to 99 times (about 198
            // seconds); the isAdjusted check makes the shrink happen at most once.
            StartCoroutine(RepeatableDelayedInvoke(delegate
            {
                logger.PushMessage("Adv Line 201", LoggerMessageType.Normal);
                if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu" && Appodeal.isLoaded(Appodeal.BANNER_VIEW) && !isAdjusted)
                {
                    logger.PushMessage("Adv Line 204", LoggerMessageType.Normal);
                    onAdjusting(CameraWHMultipliers);
                    AdjustCamera(newRect);
                    isAdjusted = true;
                    Appodeal.showBannerView(Appodeal.BANNER_BOTTOM, -1, "banner_view");
                    logger.PushMessage("Adv Line 211", LoggerMessageType.Normal);
                }
            }, 2f, 99));
        }

        logger.PushMessage("Adv Line 193", LoggerMessageType.Normal);
        //  Subscribe on spacebar pressed
        if (pressSpaceToAdjust)
        {
            // With this subscription, Update checks the space key every frame and toggles the
            // viewport.
            updateEvent += AdjustingBySpaceKeyPressed;
        }

        //  Save singleton instance
        Instance = this;

        isInitializedLocal = true;
    }

    private IEnumerator DelayedInvoke(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);

        logger.PushMessage("Adv Line 227", LoggerMessageType.Normal);

        action();
    }

    /// <summary>
    /// The wait comes before each call, so the action runs exactly repeats times; with repeats of 0
    /// or less it still runs once because of the do-while.
    /// </summary>
    private IEnumerator RepeatableDelayedInvoke(Action action, float delay, int repeats)
    {
        int counter = 0;

        do
        {
            logger.PushMessage("Adv Line 236", LoggerMessageType.Normal);

            yield return new WaitForSeconds(delay);

            action();

            counter++;
        }
        while(counter < repeats);
    }


    private void AdjustingBySpaceKeyPressed(object sender, EventArgs e)
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            AdjustCamera();
        }
    }

    /// <summary>
    /// When ads are allowed, onInterstitialShownEvent is raised only if the SDK later reports the
    /// interstitial as shown, not when no interstitial is loaded; when ads are not allowed, it is
    /// raised at once.
    /// </summary>
    public void OnSceneUnloaded()
    {
        if(adsAllowed() && showInterstitial)
        {
            if (Appodeal.isLoaded(Appodeal.INTERSTITIAL))
            {
                Appodeal.hideBannerView();
                Appodeal.show(Appodeal.INTERSTITIAL);
            }
            logger.PushMessage("adsAllowed() is " + adsAllowed(), LoggerMessageType.Normal);
        }
        else
        {
            onInterstitialShownEvent();
        }


        // Any exception from hiding the banner is swallowed, so an unload always completes.
        try
        {
            Appodeal.hideBannerView();
        }
        catch { }

    }

    private void Update()
    {
        //  Invoke Update event
        updateEvent(this, null);
    }

    /// <summary>
    /// After startDelayTime, this checks reachability every loopDelayTime seconds: offline restores
    /// the full viewport and online shrinks it, each only when the state differs. The body runs at
    /// least once and stops once adsAllowed returns false.
    /// </summary>
    private IEnumerator AdvertismentLoop(float loopDelayTime, float startDelayTime)
    {
        //  Waiting while until other advertisement will ended
        yield return new WaitForSeconds(startDelayTime);
        do
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (isAdjusted)
                {
                    onAdjusting(new Vector2(1f / CameraWHMultipliers.x, 1f / CameraWHMultipliers.y));
                    logger.PushMessage("Banner removing", LoggerMessageType.Normal);
                    isAdjusted = false;
                    AdjustCamera(new Rect(0, 0, 1f, 1f));
                }
            }
            else if (!isAdjusted)
            {
                onAdjusting(CameraWHMultipliers);
                logger.PushMessage("Showing banner", LoggerMessageType.Normal);
                isAdjusted = true;
                AdjustCamera(newRect);
            }

            yield return new WaitForSeconds(loopDelayTime);
        }
        while (adsAllowed());

        logger.PushMessage("Banner removing", LoggerMessageType.Normal);
    }

    public void AdjustCamera(Rect rect)
    {
        // Camera.main is looked up on every call, not the camera stored in Initialize; Rect(0, 0,
        // 1, 1) fills the whole screen.
        Camera.main.rect = rect;
    }

    /// <summary>
    /// Toggles between the shrunk and full viewport; this is used by the space key and the context
    /// menu.
    /// </summary>
    [ContextMenu("AdjustCamera")]
    public void AdjustCamera()
    {

        logger.PushMessage("newRect is: " + newRect, LoggerMessageType.Normal);

        if (!isAdjusted)
        {
            onAdjusting(CameraWHMultipliers);
            isAdjusted = true;
            AdjustCamera(newRect);
        }
        else
        {
            onAdjusting(new Vector2(1f / CameraWHMultipliers.x, 1f / CameraWHMultipliers.y));
            isAdjusted = false;
            AdjustCamera(new Rect(0, 0, 1f, 1f));
        }
    }

    /// <summary>
    /// Box size, polygon points and the offset scale on both axes.
    /// </summary>
    public void Adjust(Collider2D collider, Vector2 newSize)
    {
        if (collider is BoxCollider2D)
        {
            var bc = (BoxCollider2D)collider;
            bc.size = new Vector2(newSize.x * bc.size.x, newSize.y * bc.size.y);
        }
        else if (collider is PolygonCollider2D)
        {
            var pc = (PolygonCollider2D)collider;

            for (int i = 0; i < pc.pathCount; i++)
            {
                var vectors = new Vector2[pc.GetPath(i).Length];

                for (int j = 0; j < vectors.Length; j++)
                {
                    vectors[j] = new Vector2(pc.GetPath(i)[j].x * newSize.x, pc.GetPath(i)[j].y * newSize.y);
                }

                pc.SetPath(i, vectors);
            }
        }

        collider.offset = new Vector2(newSize.x * collider.offset.x, newSize.y * collider.offset.y);
    }

    /// <summary>
    /// Scales only x and y of the world position; for example, (10, 5, 3) with factors (1, 0.9)
    /// becomes (10, 4.5, 3).
    /// </summary>
    public void Adjust(Transform transform, Vector2 newSize)
    {
        transform.position = new Vector3(transform.position.x * newSize.x, transform.position.y * newSize.y, transform.position.z);
    }

    public void Adjust(ref Vector3 value, Vector2 newSize)
    {
        value = new Vector3(value.x * newSize.x, value.y * newSize.y, value.z);
    }

    public void Adjust(UIWidget widget, Vector2 newSize)
    {
        widget.width = (int)(newSize.x * widget.width);
        widget.height = (int)(newSize.y * widget.height);
    }

    /// <summary>
    /// Restores the viewport only while it is shrunk, so repeated calls do nothing.
    /// </summary>
    [ContextMenu("Remove ads")]
    public void RemoveAds()
    {
        if (isAdjusted)
        {
            onAdjusting(new Vector2(1f / CameraWHMultipliers.x, 1f / CameraWHMultipliers.y));
            isAdjusted = false;
            AdjustCamera(new Rect(0, 0, 1f, 1f));
            logger.PushMessage("Banner removing", LoggerMessageType.Normal);
        }
    }

    /// <summary>
    /// Applies the same checks as the polling path; any exception is logged as an error instead of
    /// reaching the SDK callback.
    /// </summary>
    public void onBannerLoaded(bool isPrecache)
    {
        logger.PushMessage("onBannerLoaded Line 456", LoggerMessageType.Normal);

        try
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "MainMenu" && Appodeal.isLoaded(Appodeal.BANNER_VIEW) && !isAdjusted)
            {
                logger.PushMessage("line 470", LoggerMessageType.Normal);
                onAdjusting(CameraWHMultipliers);
                logger.PushMessage("newRect is: " + newRect, LoggerMessageType.Normal);
                AdjustCamera(newRect);
                isAdjusted = true;
                Appodeal.showBannerView(Appodeal.BANNER_BOTTOM, -1, "banner_view");
                logger.PushMessage("line 476", LoggerMessageType.Normal);
            }

        }
        catch (Exception)
        {
            logger.PushMessage("OnAdjustingCamera error", LoggerMessageType.Error);
        }
    }

    public void onBannerFailedToLoad()
    {
        logger.PushMessage("Banner failed to load", LoggerMessageType.Normal);
    }

    public void onBannerShown()
    {
        logger.PushMessage("Banner shown", LoggerMessageType.Normal);
    }

    public void onBannerClicked()
    {
        logger.PushMessage("Banner clicked", LoggerMessageType.Normal);
    }

    public void onInterstitialLoaded(bool isPrecache)
    {

    }

    public void onInterstitialFailedToLoad()
    {

    }

    /// <summary>
    /// Forwards the SDK callback so listeners waiting in OnSceneUnloaded can continue.
    /// </summary>
    public void onInterstitialShown()
    {
        onInterstitialShownEvent();
    }

    public void onInterstitialClosed()
    {

    }

    public void onInterstitialClicked()
    {

    }

    /// <summary>
    /// Calls Appodeal.onResume only when focus returns, not when it is lost.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            Appodeal.onResume();
        }
    }

    /// <summary>
    /// Logs the reachability state every 2 seconds, starting after a 2-second wait, with no end
    /// condition.
    /// </summary>
    private IEnumerator InternetConnectionStatusChecker()
    {
        yield return new WaitForSeconds(2f);

        while (true)
        {
            logger.PushMessage("Connection status is: " + Application.internetReachability, LoggerMessageType.Normal);
            yield return new WaitForSeconds(2f);
        }
    }
}
