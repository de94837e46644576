/*
 * Drives a level-select lobby: it unlocks door objects up to the last completed level, scrolls a
 * panel left or right within fixed borders, fades itself with two TweenAlpha components, and
 * reports presses through events. Initialize must run first, because it caches the tweens and
 * wires the button callbacks that SetActive and the scroll handlers rely on. Door choices reach
 * listeners as a one-based number through the LoadCamera methods.
 */
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;

public class Lobby : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> doors;
    [SerializeField]
    private List<Transform> cameraPositions;

    [SerializeField]
    private UIPanel scrollPanel;
    [SerializeField]
    private SpringPanel dragableObject;
    [SerializeField]
    private GameObject backButton;
    [SerializeField]
    private TweenPosition movement;

    [SerializeField]
    private UIButton rightButton;
    [SerializeField]
    private UIButton leftButton;

    /// <summary>
    /// Distance one arrow press moves the scroll panel along x; the Range attribute limits it to
    /// 100..600 in the inspector.
    /// </summary>
    [Range(100f, 600f)]
    public float shift = 300f;
    /// <summary>
    /// leftBorder is the largest and rightBorder the smallest x that the scroll handlers will
    /// target.
    /// </summary>
    [SerializeField]
    private float leftBorder = 2070f;
    [SerializeField]
    private float rightBorder = -2070f;

    public event Action<int> cameraNumberPressed;
    public event Action backButtonPressed;
    public event Action leftButtonPressed;
    public event Action rightButtonPressed;

    private TweenAlpha fadeOut;
    private TweenAlpha fadeIn;

    private int lastCompletedLevel;

    public void Initialize(uint lastCompletedLevel)
    {
        // The bound is inclusive, so a value of 2 unlocks doors 0, 1 and 2. An index beyond the
        // doors list throws, and the empty catch skips it, as it does a door missing one of these
        // components.
        for (int i = 0; i <= lastCompletedLevel; i++)
        {
            try
            {
                doors[i].GetComponent<UIBasicSprite>().enabled = true;
                doors[i].GetComponent<BoxCollider2D>().enabled = true;
                doors[i].GetComponent<TapGesture>().enabled = true;
                doors[i].GetComponent<UIButton>().enabled = true;
            }
            catch (Exception)
            {
            }
        }
        this.lastCompletedLevel = (int)lastCompletedLevel;
        // Component order matters: the first TweenAlpha is played when showing and the second when
        // hiding.
        fadeOut = GetComponents<TweenAlpha>()[0];
        fadeIn = GetComponents<TweenAlpha>()[1];
        // When the hide tween ends, the whole lobby object is deactivated.
        fadeIn.onFinished.Add(new EventDelegate(() =>
        {
            gameObject.SetActive(false);
        }));
        rightButton.onClick.Add(new EventDelegate(() =>
        {
            RightButtonPressedHandler();
        }));
        leftButton.onClick.Add(new EventDelegate(() =>
        {
            LeftButtonsPressedHandler();
        }));
        backButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(() =>
        {
            backButtonPressed();
        }));
    }

    public void OnDoorPressedHandler(object sender, EventArgs args)
    {
    }

    public void SetActiveDoors(int lastCompletedLevel)
    {
        // Stops at doors.Count, so a level past the last door enables every collider without
        // throwing.
        for (uint i = 0; i <= lastCompletedLevel && i < doors.Count; i++)
        {
            doors[(int)i].GetComponent<BoxCollider2D>().enabled = true;
        }
    }

    public void SetActiveColliders(bool value)
    {
        foreach (GameObject d in doors)
        {
            // Every door collider is disabled, then with value the unlocked ones are re-enabled.
            d.GetComponent<Collider2D>().enabled = false;
        }
        if (value)
        {
            SetActiveDoors(lastCompletedLevel);
        }
    }

    public void SetActive(bool value)
    {
        if (value)
        {
            // The object is activated before the tween plays, because the end of the hide tween
            // deactivates it.
            gameObject.SetActive(true);
            fadeOut.ResetToBeginning();
            fadeOut.PlayForward();
        }
        else
        {
            fadeIn.ResetToBeginning();
            fadeIn.PlayForward();
        }
        // Arrow and back input follow value at once rather than after the fade.
        rightButton.enabled = value;
        leftButton.enabled = value;
        backButton.GetComponent<Collider2D>().enabled = value;
    }

    private void LeftButtonsPressedHandler()
    {
        // Adds shift and clamps between the borders: with shift 300 and the panel at x 1900, the
        // target 2200 is cut to 2070.
        float targetX = scrollPanel.transform.localPosition.x + shift;
        if (targetX < rightBorder)
            targetX = rightBorder;
        else if (targetX > leftBorder)
            targetX = leftBorder;
        // SpringPanel.Begin eases the panel toward the target with strength 10 instead of jumping.
        SpringPanel.Begin(scrollPanel.gameObject, new Vector3(targetX, 0f, 0f), 10f);
        leftButtonPressed();
    }

    private void RightButtonPressedHandler()
    {
        // Same clamp in the other direction: from x -1900, the target -2200 becomes -2070.
        float targetX = scrollPanel.transform.localPosition.x - shift;
        if (targetX < rightBorder)
            targetX = rightBorder;
        else if (targetX > leftBorder)
            targetX = leftBorder;
        SpringPanel.Begin(scrollPanel.gameObject, new Vector3(targetX, 0f, 0f), 10f);
        rightButtonPressed();
    }

    private void BackButtonsPressedHandler()
    {
    }

    /// <summary>
    /// Each LoadCamera method raises cameraNumberPressed with its own fixed number, 1 through 12.
    /// </summary>
    public void LoadCamera1()
    {
        cameraNumberPressed(1);
    }

    public void LoadCamera2()
    {
        cameraNumberPressed(2);
    }

    public void LoadCamera3()
    {
        cameraNumberPressed(3);
    }

    public void LoadCamera4()
    {
        cameraNumberPressed(4);
    }

    public void LoadCamera5()
    {
        cameraNumberPressed(5);
    }

    public void LoadCamera6()
    {
        cameraNumberPressed(6);
    }

    public void LoadCamera7()
    {
        cameraNumberPressed(7);
    }

    public void LoadCamera8()
    {
        cameraNumberPressed(8);
    }

    public void LoadCamera9()
    {
        cameraNumberPressed(9);
    }

    public void LoadCamera10()
    {
        cameraNumberPressed(10);
    }

    public void LoadCamera11()
    {
        cameraNumberPressed(11);
    }

    public void LoadCamera12()
    {
        cameraNumberPressed(12);
    }
}
