/*
 * Persists the highest completed level in PlayerPrefs. Initialize seeds the key with 0 when it is
 * missing and caches the value, and the setter writes through to storage on each assignment.
 */
using UnityEngine;


public class LevelRecorder : MonoBehaviour
{
    private int lastCompletedLevel;
    private string lastCompletedLevelString = "LastCompletedLevel";
    public  static LevelRecorder Instance;

    public int LastCompletedLevel
    {
        get
        {
            return lastCompletedLevel;
        }
        set
        {
            PlayerPrefs.SetInt(lastCompletedLevelString, value);
            lastCompletedLevel = value;
        }
    }

    /// <summary>
    /// Only raises the record; for example, a record of 3 ignores 2 and stores 5.
    /// </summary>
    public void SetNewComletedLevel(int levelNumber)
    {
        if (LastCompletedLevel < levelNumber)
            LastCompletedLevel = levelNumber;
    }

    public void Initialize()
    {        
        Instance = this;
        
        if (!PlayerPrefs.HasKey(lastCompletedLevelString))
        {
            PlayerPrefs.SetInt(lastCompletedLevelString, 0);
        }
        
        lastCompletedLevel = PlayerPrefs.GetInt(lastCompletedLevelString);
    }

    /// <summary>
    /// Editor reset that writes 0 directly, bypassing the only-raise rule.
    /// </summary>
    [ContextMenu("SetLastCompletedLevelToZero")]
    public void SetLastCompletedLevelToZero()
    {
        LastCompletedLevel = 0;
    }
}
