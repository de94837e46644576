/*
 * Plays looping background music on one AudioSource and one-shot effects on another, both gated by
 * the SoundsActive flag stored in PlayerPrefs. Initialize assigns the music clip and looping
 * before BackGoundLaunch starts playback. Changing the flag stops the music or resumes it, and
 * each effect method goes through Play.
 */
using UnityEngine;

/// <summary>
/// Background music and the game's sound effects. Nothing plays while sounds are off; the choice is
/// kept in PlayerPrefs.
/// </summary>
public class SoundsManager : MonoBehaviour
{
    #region fields
    [SerializeField]
    private AudioSource musicSource;
    [SerializeField]
    private AudioSource effectsSource;

    [Space(10)]
    [SerializeField]
    private AudioClip backgroundMusic;
    [SerializeField]
    private AudioClip buttonClip;
    [SerializeField]
    private AudioClip walkClip;
    [SerializeField]
    private AudioClip pickupClip;
    [SerializeField]
    private AudioClip selectClip;
    [SerializeField]
    private AudioClip hintClip;
    [SerializeField]
    private AudioClip purchaseClip;

    private const string soundsActiveKey = "SoundsActive";

    /// <summary>
    /// Records that BackGoundLaunch has run, so switching sound on before then does not start the
    /// music early.
    /// </summary>
    private bool isBackgroundLaunched;
    #endregion

    /// <summary>
    /// On by default. Switching off stops the music; switching on resumes it once it was launched.
    /// </summary>
    public bool SoundsActive
    {
        // Any stored value other than 1 reads as off.
        get { return PlayerPrefs.GetInt(soundsActiveKey, 1) == 1; }
        set
        {
            PlayerPrefs.SetInt(soundsActiveKey, value ? 1 : 0);
            if (!value)
            {
                musicSource.Stop();
            }
            else if (isBackgroundLaunched && !musicSource.isPlaying)
            {
                musicSource.Play();
            }
        }
    }

    public void Initialize()
    {
        musicSource.clip = backgroundMusic;
        musicSource.loop = true;
    }

    public void BackGoundLaunch()
    {
        isBackgroundLaunched = true;
        // The isPlaying check keeps repeated calls from restarting the track from its beginning.
        if (SoundsActive && !musicSource.isPlaying)
        {
            musicSource.Play();
        }
    }

    public void ButtonPressed()
    {
        Play(buttonClip);
    }

    public void Walk()
    {
        Play(walkClip);
    }

    public void PickupItem()
    {
        Play(pickupClip);
    }

    public void SelectItem()
    {
        Play(selectClip);
    }

    public void HintActivated()
    {
        Play(hintClip);
    }

    public void CoinPurchasingSuccess()
    {
        Play(purchaseClip);
    }

    private void Play(AudioClip clip)
    {
        if (SoundsActive)
        {
            effectsSource.PlayOneShot(clip);
        }
    }
}
