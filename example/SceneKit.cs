/*
 * Gives the scene builders, through using static, the pieces a scene file would hold: nodes with a
 * parent, position and active flag, the components on them, and preset values. Tweens are created
 * disabled, and pairs are added in a fixed order because the game takes the first and second
 * tweens of an object by position. The composite helpers combine the basic ones into buttons,
 * labels, tappables and service objects.
 */
using System.Collections.Generic;
using TouchScript.Gestures;
using UnityEngine;

/// <summary>
/// What a scene file holds, in code: objects with their components and serialized values. Art is
/// blank: sprites name placeholder entries of one atlas.
/// </summary>
public static class SceneKit
{
    /// <summary>
    /// The position is local and is applied after parenting, so x and y are relative to the parent.
    /// </summary>
    public static GameObject Node(string name, GameObject parent = null, float x = 0, float y = 0, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        go.transform.localPosition = new Vector3(x, y, 0);
        // Activation comes last, so active: false leaves a fully built but inactive node.
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component, new()
    {
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The MainCamera tag is what lets Camera.main find this camera.
    /// </summary>
    public static void Camera()
    {
        GameObject go = Node("Main Camera");
        go.tag = "MainCamera";
        Add<Camera>(go);
    }

    public static UIAtlas Atlas(GameObject parent)
    {
        UIAtlas atlas = Add<UIAtlas>(Node("Atlas", parent));
        // These are six placeholder entries: "Key" is 300 by 100 and the rest are 200 by 100.
        foreach (string name in new[] { "Key", "Circle", "Button", "Door", "Panel", "Background" })
        {
            atlas.spriteList.Add(new UISpriteData { name = name, width = name == "Key" ? 300 : 200, height = 100 });
        }
        return atlas;
    }

    /// <summary>
    /// Sprites default to 100 by 100, which is the same as Box's default size.
    /// </summary>
    public static UISprite Sprite(GameObject go, string spriteName, int width = 100, int height = 100)
    {
        UISprite sprite = Add<UISprite>(go);
        sprite.spriteName = spriteName;
        sprite.width = width;
        sprite.height = height;
        return sprite;
    }

    public static BoxCollider2D Box(GameObject go, float width = 100, float height = 100)
    {
        BoxCollider2D box = Add<BoxCollider2D>(go);
        box.size = new Vector2(width, height);
        return box;
    }

    /// <summary>A tween that waits switched off until the game plays it.</summary>
    public static TweenAlpha Fade(GameObject go, float from, float to, float duration = 0.5f)
    {
        TweenAlpha tween = Add<TweenAlpha>(go);
        tween.from = from;
        tween.to = to;
        // Duration is in seconds and defaults to 0.5.
        tween.duration = duration;
        tween.enabled = false;
        return tween;
    }

    public static TweenPosition Move(GameObject go, Vector3 from, Vector3 to, float duration = 0.5f)
    {
        TweenPosition tween = Add<TweenPosition>(go);
        tween.from = from;
        tween.to = to;
        tween.duration = duration;
        tween.enabled = false;
        return tween;
    }

    /// <summary>The first fade shows (0 to 1), the second hides (1 to 0), as the game expects.</summary>
    public static void Fades(GameObject go, float duration = 0.5f)
    {
        Fade(go, 0, 1, duration);
        Fade(go, 1, 0, duration);
    }

    public static UIButton Button(string name, GameObject parent, float x, float y, EventDelegate.Callback onClick = null)
    {
        GameObject go = Node(name, parent, x, y);
        Sprite(go, "Button");
        Box(go);
        UIButton button = Add<UIButton>(go);
        // The callback is optional; without it the button has no click delegate from here.
        if (onClick != null)
        {
            button.onClick.Add(new EventDelegate(onClick));
        }
        return button;
    }

    public static UILabel Label(string name, GameObject parent, string text = "", float x = 0, float y = 0)
    {
        UILabel label = Add<UILabel>(Node(name, parent, x, y));
        label.text = text;
        return label;
    }

    /// <summary>A tappable object: sprite, collider, tap, the two fades and its actions.</summary>
    public static InteractableObject Tappable(string name, GameObject parent, float x, float y, string spriteName = "Panel")
    {
        GameObject go = Node(name, parent, x, y);
        Sprite(go, spriteName);
        Box(go);
        Add<TapGesture>(go);
        Fades(go);
        // The id is "io-" followed by the name, for example "io-Door".
        return Add<InteractableObject>(go).Set("id", "io-" + name);
    }

    public static void Taps(GameObject go, int count)
    {
        // Adds count tap gestures to one object; a count of zero adds none.
        for (int i = 0; i < count; i++)
        {
            Add<TapGesture>(go);
        }
    }

    public static AudioClip Clip(string name)
    {
        // A clip that has a name but no sound data.
        return new AudioClip { name = name };
    }

    public static SoundsManager Sounds(GameObject parent)
    {
        GameObject go = Node("Sounds", parent);
        // One music source, one effects source, and seven named clips.
        return Add<SoundsManager>(go)
            .Set("musicSource", Add<AudioSource>(Node("Music", go)))
            .Set("effectsSource", Add<AudioSource>(Node("Effects", go)))
            .Set("backgroundMusic", Clip("BackgroundMusic"))
            .Set("buttonClip", Clip("Button"))
            .Set("walkClip", Clip("Walk"))
            .Set("pickupClip", Clip("PickUp"))
            .Set("selectClip", Clip("Select"))
            .Set("hintClip", Clip("Hint"))
            .Set("purchaseClip", Clip("Purchase"));
    }

    public static Logger Logger(GameObject parent)
    {
        GameObject go = Node("Logger", parent);
        // The two colliders start disabled. The two indexed lookups below depend on this creation
        // order: LogListArea is index 0 and LogBlocker is index 1. Adding a collider earlier in
        // this subtree would shift both.
        Box(Node("LogListArea", go)).enabled = false;
        Box(Node("LogBlocker", go), 1920, 1080).enabled = false;
        Add<UIPanel>(go).alpha = 0;
        return Add<Logger>(go)
            .Set("logList", Add<UITextList>(Node("LogList", go)))
            .Set("textListCollider", go.GetComponentsInChildren<Collider2D>(true)[0])
            .Set("blockingCollider", go.GetComponentsInChildren<Collider2D>(true)[1])
            .Set("thisPanel", go.GetComponent<UIPanel>())
            .Set("externalKey", KeyCode.L);
    }

    /// <summary>The loader: a panel that fades in over the scene, with its progress bar.</summary>
    public static LevelLoader Loader(GameObject parent)
    {
        GameObject go = Node("Loader", parent);
        // The loader panel starts transparent, and its 0-to-1 fade is stored as fadeOut.
        Add<UIPanel>(go).alpha = 0;
        Add<UISlider>(Node("LoaderBar", go, 0, -400));
        LevelLoader loader = Add<LevelLoader>(go);
        loader.fadeOut = Fade(go, 0, 1);
        return loader;
    }

    public static AdvertiesmentManager Ads(GameObject parent)
    {
        // The rect is (x, y, width, height) = (0, 0.1, 1, 0.9).
        return Add<AdvertiesmentManager>(Node("Ads", parent)).Set("newRect", new Rect(0, 0.1f, 1, 0.9f));
    }

    public static List<T> List<T>(params T[] items)
    {
        // The params items are copied into a new list.
        return new List<T>(items);
    }
}
