/*
 * Shows colour-coded messages in an NGUI text list that can be toggled on screen, and mirrors each
 * message to the Unity console. Initialize checks the supplied predicate once to decide whether
 * messages and toggling are hooked up at all; if it returns false, PushMessage reaches only an
 * empty handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Logger : MonoBehaviour, ILogger
{
    [SerializeField]
    private UITextList logList;
    [SerializeField]
    private Collider2D textListCollider;
    [SerializeField]
    private Collider2D blockingCollider;
    [SerializeField]
    private UIPanel thisPanel;
    [SerializeField]
    private KeyCode externalKey;
    [SerializeField]
    private bool initializeOnStart;

    private bool isActive;
    private bool isInitialiazed;
    private Func<bool> isGlobalEnabled;
    private Dictionary<LoggerMessageType, Color> colorBinds;

    public event Action onUpdateEvent = () => { };
    /// <summary>
    /// Starts empty, so messages pushed before Initialize, or while logging is disabled, are
    /// dropped.
    /// </summary>
    private event Action<string, LoggerMessageType> pushMessage = (a, b) => { };

    private float Alpha
    {
        get { return thisPanel.alpha; }
        set { thisPanel.alpha = value; }
    }

    private void Start()
    {
        if (initializeOnStart)
        {
            Initialize(delegate
            {
                return true;
            });
        }
    }

    private void Update()
    {
        onUpdateEvent();
    }

    public void PushMessage(string message, LoggerMessageType type = LoggerMessageType.Normal)
    {
        pushMessage(message, type);
    }

    public void Initialize(Func<bool> isGlobalEnabled)
    {
        if (isInitialiazed)
            return;
        this.isGlobalEnabled = isGlobalEnabled;
        // The predicate is read only here; later changes to its result have no effect.
        if (isGlobalEnabled())
        {
            pushMessage += PushMessageHandler;
            onUpdateEvent += Switch;
        }
        colorBinds = new Dictionary<LoggerMessageType, Color>();
        colorBinds.Add(LoggerMessageType.Normal, Color.white);
        colorBinds.Add(LoggerMessageType.Warning, Color.yellow);
        colorBinds.Add(LoggerMessageType.Error, Color.red);
        PushMessage("Logger initialiazed", LoggerMessageType.Normal);
        isInitialiazed = true;
    }

    public void SetActive(bool value)
    {
        blockingCollider.enabled = value;
        textListCollider.enabled = value;
        isActive = value;
        // Convert.ToSingle maps true to 1 and false to 0, fully showing or hiding the panel.
        Alpha = Convert.ToSingle(value);
    }

    private void Switch()
    {
        // Either the Menu key or the key chosen in the inspector toggles visibility, checked each
        // frame through onUpdateEvent.
        if (Input.GetKeyDown(KeyCode.Menu) || Input.GetKeyDown(externalKey))
        {
            SetActive(!isActive);
        }
    }

    [ContextMenu("ShowHide")]
    public void InvertActive()
    {
        SetActive(!isActive);
    }

    public void PushMessageHandler(string message, LoggerMessageType type = LoggerMessageType.Normal)
    {
        // Wraps the message in an NGUI colour tag: a Normal message becomes [FFFFFF]text[-], where
        // [-] ends the colour.
        string color = "[" + ColorUtility.ToHtmlStringRGB(colorBinds[type]) + "]";

        string colorizedString = color + message + "[-]";


        logList.Add(colorizedString);
        if (type == LoggerMessageType.Error)
        {
            Debug.LogError(message);
        }
        else if (type == LoggerMessageType.Warning)
        {
            Debug.LogWarning(message);
        }
        else
        {
            Debug.Log(message);
        }
    }
}
