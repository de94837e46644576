/*
 * Holds an item's serialized ID and fits its atlas sprite into three frames: the main slot
 * (145×145), a spare slot (122×122) and the presenter (725×365). Initialize caches the sprite and
 * computes these sizes while autoResize is on. The context-menu methods let an editor user fix the
 * presenter size by hand, and they switch autoResize off so later SetSize calls keep it.
 */
using UnityEngine;


public class Item : MonoBehaviour
{

    [SerializeField]
    private uint instanceID;    
    private float aspect;
    private Vector2 mainSlotBorders = new Vector2(145, 145);
    private Vector2 spareSlotBorders = new Vector2(122, 122);
    private Vector2 presenterBorders = new Vector2(725, 365);
    private Vector2 newPresenterBorders = new Vector2(666, 335); 


    public Vector2 mainSlotSize,spareSlotSize, presenterSize;
    public bool autoResize = true;


    public uint ID
    {
        get
        {
            return instanceID;
        }
    }


    public float Aspect
    {
        get
        {
            return aspect;
        }
    }


    public UISprite sprite { get; private set; }

    #region methods

    public void Initialize()
    {
        sprite = GetComponent<UISprite>();
        SetSize();

    }
    
    
    /// <summary>
    /// Zeroes the paddings on the atlas sprite entry itself, so every UISprite using that entry is
    /// affected, and recomputes the three sizes only when autoResize is on.
    /// </summary>
    [ContextMenu("Set paddings to zero")]
    public void SetSize()
    {
        sprite = GetComponent<UISprite>();
        sprite.GetAtlasSprite().paddingBottom = 0;
        sprite.GetAtlasSprite().paddingLeft = 0;
        sprite.GetAtlasSprite().paddingRight = 0;
        sprite.GetAtlasSprite().paddingTop = 0;

        if (autoResize) {

            var imageSize = new Vector2(sprite.GetAtlasSprite().width, sprite.GetAtlasSprite().height);            
            mainSlotSize = SetSizeIntoFrame(imageSize, mainSlotBorders);
            spareSlotSize = SetSizeIntoFrame(imageSize, spareSlotBorders);
            presenterSize = SetSizeIntoFrame(imageSize, presenterBorders);
        }
    }




    /// <summary>
    /// Fits the image inside the frame while keeping its aspect ratio, truncating to whole numbers
    /// and scaling up as well as down. For example, 200×100 (aspect 2) into 145×145 (aspect 1)
    /// gives 145 and 72; 100×200 into 725×365 gives 182 and 365.
    /// </summary>
    public Vector2 SetSizeIntoFrame(Vector2 imageSize, Vector2 frameSize)
    {
        var frameAspect = frameSize.x / frameSize.y;
        var imageAspect = imageSize.x / imageSize.y;
        int x,y;
        if(imageAspect >= frameAspect)
        {
            x = (int)frameSize.x;
            y = (int)(x/imageAspect);
        }
        else
        {
            y = (int)frameSize.y;
            x = (int)(y *imageAspect);
        }
        return new Vector2(x, y);
    }
    #endregion

    /// <summary>
    /// Pushes presenterSize into the widget and enables it at depth 22 with the height following
    /// the width.
    /// </summary>
    [ContextMenu("SetSizeToInoutLabels")]
    public void SetSizeToInoutLabels()
    {
        GetComponent<UIWidget>().width = (int)presenterSize.x;
        GetComponent<UIWidget>().height = (int)presenterSize.y;
        GetComponent<UIWidget>().keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
        GetComponent<UIWidget>().depth = 22;
        GetComponent<UIWidget>().enabled = true;
        autoResize = false;
    }

    /// <summary>
    /// The reverse step: it reads the widget's edited size back into presenterSize and disables the
    /// widget.
    /// </summary>
    [ContextMenu("SetWidgestValuesToItem")]
    public void SetWidgestValuesToItem()
    {
        presenterSize.x = GetComponent<UIWidget>().width;
        presenterSize.y = GetComponent<UIWidget>().height;
        GetComponent<UIWidget>().enabled = false;
    }

    /// <summary>
    /// Fits the sprite into the smaller 666×335 presenter frame.
    /// </summary>
    [ContextMenu("SetSizeIntoNewFrame")]
    public void SetSizeIntoNewFrame()
    {
        var imageSize  = new Vector2(GetComponent<UISprite>().GetAtlasSprite().width, GetComponent<UISprite>().GetAtlasSprite().height);
        presenterSize = SetSizeIntoFrame(imageSize, newPresenterBorders);
        autoResize = false;
    }

}
