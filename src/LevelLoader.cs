/*
 * Plays a fade, then runs a coroutine that fills a progress bar over a fixed 3 seconds, raises
 * onNewSceneLoading, waits one more second and starts an asynchronous load of a scene by build
 * index. Initialize stores the adjuster and an optional coroutine runner and sets the starting
 * active state. LoadLevel reactivates the object first, because Unity cannot start a coroutine on
 * an inactive GameObject.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;



public class LevelLoader : MonoBehaviour
{
    public TweenAlpha fadeOut;
    private UISlider bar;

    [Space(5)]
    public bool setActiveAfterStart = false;
    #region fields
    #region events
    public event Action onNewSceneLoading = () => { };
    public event Action onLevelUnloadEvent = () => { };
    #endregion
    #endregion
    #region properties
    public static LevelLoader Instance
    {
        get; private set;
    }
    #endregion

    #region methods

    private bool isInitialiazed = false;

    private IAdjuster adjuster;
    private Action<IEnumerator> coroutineExecuter;

    public void Initialize(Action<IEnumerator> coroutineExecuter ,IAdjuster adjuster)
    {
        if (isInitialiazed)
            return;
        this.adjuster = adjuster;
        this.coroutineExecuter = coroutineExecuter;
        bar = GetComponentInChildren<UISlider>();
        gameObject.SetActive(setActiveAfterStart);
        Instance = this;
        isInitialiazed = true;
    }

    public void Adjust(Vector2 size)
    {        
        // Stretches the bar's x scale by size.x and resets y and z to 1 before the adjuster
        // adjusts it.
        bar.transform.localScale = new Vector3(bar.transform.localScale.x * size.x,1,1);
        adjuster.Adjust(bar.transform, size);
    }

    public void FadeOut()
    {
        fadeOut.ResetToBeginning();
        fadeOut.PlayForward();
    }
    public void LoadLevel(int levelIndex = 0, float fadeOutDelay = 0f)
    {        
        gameObject.SetActive(true);
        onLevelUnloadEvent();
        fadeOut.delay = fadeOutDelay;
        FadeOut();
        // The load starts only when the fade tween finishes, through the injected runner if one
        // was given or otherwise on this object.
        fadeOut.AddOnFinished(delegate {
            if (coroutineExecuter != null)
                coroutineExecuter(LoadAsyncWithDelay(levelIndex,3));
            else
                StartCoroutine(LoadAsyncWithDelay(levelIndex, 3));
        });
        
    }


    /// <summary>
    /// Loads build index 0 after a 2-second fade delay.
    /// </summary>
    public void LoadMainMenu()
    {
        LoadLevel(0, 2);
    }

    private int loadingLevelIndex;

    private bool isLoading = false;
    /// <summary>
    /// Loads the index stored by the coroutine, which is 0 if none has run, and sets the flag that
    /// stops the coroutine from starting a second load.
    /// </summary>
    public void LoadSceneAsync()
    {

        isLoading = true;
        SceneManager.LoadSceneAsync(loadingLevelIndex);
    }

    private IEnumerator LoadAsyncWithDelay(int levelIndex , float loadTime)
    {
        loadingLevelIndex = levelIndex;

        float time = 0;
        while (time < loadTime)
        {

            // Fills in proportion to elapsed time; for example, 1.5 s of 3 gives 0.5. The loop
            // exits as time reaches loadTime, so the bar is not set to 1 here.
            bar.value = time / loadTime;
            yield return null;
            time += Time.deltaTime;
        }
        onNewSceneLoading();
        yield return new WaitForSeconds(1);
        
        if(!isLoading)
            LoadSceneAsync();
    }
    #endregion
}
