// Stand-in for the NGUI user-interface kit: widgets, sprites from atlases, labels, panels, text
// lists, buttons, sliders, tweens run by the player loop, event delegates, the spring panel and
// NGUITools.AddChild. Written from the game's calls; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public enum AspectRatioSource { BasedOnWidth = 1 }

    public int width = 100;
    public int height = 100;
    public int depth;
    public AspectRatioSource keepAspectRatio;

    public float alpha { get; set; } = 1f;

    /// <summary>The object the widget is stretched over (no layout is done here).</summary>
    public GameObject anchorTarget { get; private set; }

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        anchorTarget = go;
    }
}

public class UIBasicSprite : UIWidget
{
    public virtual Texture mainTexture { get; set; }
}

[Serializable]
public class UISpriteData
{
    public string name;
    public int width;
    public int height;
    public int paddingLeft;
    public int paddingRight;
    public int paddingTop;
    public int paddingBottom;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList;

    public UISpriteData GetSprite(string name)
    {
        return spriteList.FirstOrDefault(s => s.name == name);
    }
}

public class UISprite : UIBasicSprite
{
    public UIAtlas atlas;
    public string spriteName;

    public UISpriteData GetAtlasSprite()
    {
        return atlas == null ? null : atlas.GetSprite(spriteName);
    }
}

public class UILabel : UIWidget
{
    public string text;
}

public class UIPanel : MonoBehaviour
{
    public float alpha { get; set; } = 1f;
}

public class UITextList : MonoBehaviour
{
    public readonly List<string> lines = new List<string>();

    public void Add(string text)
    {
        lines.Add(text);
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick;
}

public class UISlider : MonoBehaviour
{
    public float value;
}

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public void Execute()
    {
        callback();
    }

    /// <summary>Runs each delegate of the list, those added meanwhile not included.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            d.Execute();
        }
    }
}

/// <summary>
/// Runs over delay + duration on the frames while enabled, sets its value, then switches itself
/// off and runs every onFinished delegate.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished;

    private float factor;
    private float waited;
    private bool forward = true;

    public void AddOnFinished(EventDelegate.Callback callback)
    {
        onFinished.Add(new EventDelegate(callback));
    }

    public void ResetToBeginning()
    {
        factor = forward ? 0f : 1f;
        waited = 0f;
        Sample(factor);
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void Play(bool forward)
    {
        this.forward = forward;
        enabled = true;
    }

    private void Update()
    {
        waited += Time.deltaTime;
        if (waited <= delay)
        {
            return;
        }
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        factor = Math.Clamp(factor + (forward ? step : -step), 0f, 1f);
        Sample(factor);
        if (factor == (forward ? 1f : 0f))
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    protected abstract void Sample(float factor);
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    /// <summary>Sets the alpha of the widget or the panel on its object.</summary>
    protected override void Sample(float factor)
    {
        float value = from + (to - from) * factor;
        UIWidget widget = GetComponent<UIWidget>();
        UIPanel panel = GetComponent<UIPanel>();
        if (widget != null)
        {
            widget.alpha = value;
        }
        else if (panel != null)
        {
            panel.alpha = value;
        }
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}

/// <summary>Moves its panel towards the target each frame, faster with more strength, then stops there.</summary>
public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel spring = go.GetComponent<SpringPanel>() ?? go.AddComponent<SpringPanel>();
        spring.target = pos;
        spring.strength = strength;
        spring.enabled = true;
        return spring;
    }

    private void Update()
    {
        transform.localPosition = Vector3.Lerp(transform.localPosition, target, strength * Time.deltaTime);
        if ((transform.localPosition - target).magnitude < 1f)
        {
            transform.localPosition = target;
            enabled = false;
        }
    }
}

public static class NGUITools
{
    public static GameObject AddChild(GameObject parent)
    {
        var child = new GameObject("GameObject");
        child.transform.parent = parent.transform;
        return child;
    }

    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject child = UnityEngine.Object.Instantiate(prefab);
        child.transform.parent = parent.transform;
        return child;
    }
}
