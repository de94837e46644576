/*
 * Shows a single item sprite enlarged, playing the first TweenAlpha to show it and the second to
 * close it on the next left-button press. Initialize optionally collects every Item under a
 * GameObject named "Items", initializes each one so its sizes exist, and publishes Instance.
 * Closing is driven by ClosePresenterHandler, which is attached to the per-frame updateEvent only
 * while an item is shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class ItemPresenter : MonoBehaviour
{
    #region fields

    private TweenAlpha fadeOut;
    private TweenAlpha fadeIn;
    private UISprite itemSprite;
    private UISprite backgoundBSprite;
    private bool isInitialized = false;

    public List<Item> items;
    public bool itemAutoGathering = true;
    #endregion

    #region properties

    public static ItemPresenter Instance
    {
        get; private set;
    }
    #endregion

    #region events

    public event EventHandler updateEvent = (a,b) => { };
    #endregion

    public void Initialize()
    {
        if (isInitialized)
            return;
        fadeOut = GetComponents<TweenAlpha>()[0];
        fadeIn = GetComponents<TweenAlpha>()[1];
        itemSprite = GetComponent<UISprite>();
        backgoundBSprite = GetComponentsInChildren<UISprite>()[0];

        if (itemAutoGathering)
        {
            // The serialized list is cleared first so that gathering replaces it rather than
            // appending to it.
            items.Clear();
            if (GameObject.Find("Items") != null)
                foreach (var i in GameObject.Find("Items").GetComponentsInChildren<Item>())
                    items.Add(i);
        }

        foreach( var i in items)        
            i.Initialize();
        
        Instance = this;        

        isInitialized = true;
    }

    public void FadeOut()
    {        
        fadeOut.ResetToBeginning();
        fadeOut.PlayForward();
    }

    public void FadeIn()
    {
        fadeIn.ResetToBeginning();
        fadeIn.PlayForward();
    }



    public void ShowItem(UIAtlas atlas, string spriteName, Vector2 size)
    {        
        FadeOut();
        itemSprite.atlas = atlas;
        itemSprite.spriteName = spriteName;
        itemSprite.width = (int)size.x;
        itemSprite.height = (int)size.y;
        updateEvent += ClosePresenterHandler;
    }

    /// <summary>
    /// A null item is ignored, and the presenter uses the item's precomputed presenterSize.
    /// </summary>
    public void ShowItem(Item item)
    {
        if (item == null)
            return;
        FadeOut();
        itemSprite.atlas = item.sprite.atlas;
        itemSprite.spriteName = item.sprite.spriteName;
        itemSprite.width = (int)item.presenterSize.x;
        itemSprite.height = (int)item.presenterSize.y;
        updateEvent += ClosePresenterHandler;
    }

    /// <summary>
    /// Runs only on the frame the button goes down and unsubscribes itself, so each show is closed
    /// once.
    /// </summary>
    public void ClosePresenterHandler(object sender, EventArgs args)
    {
        if (Input.GetMouseButtonDown(0))
        {
            FadeIn();
            updateEvent -= ClosePresenterHandler;
        }
    }

    

    private  void Update()
    {
        updateEvent(this.gameObject, null);
    }
}
