using System;
using UnityEngine;

/// <summary>
/// The sound on/off button: raises buttonPressed on each click and shows the state it is given.
/// </summary>
public class SoundButton : MonoBehaviour
{
    [SerializeField]
    private string soundOnSpriteName = "SoundOn";
    [SerializeField]
    private string soundOffSpriteName = "SoundOff";

    public event Action buttonPressed = () => { };

    private UISprite sprite;

    public bool SoundButtonState
    {
        set { sprite.spriteName = value ? soundOnSpriteName : soundOffSpriteName; }
    }

    public void Initialization(bool soundsActive)
    {
        sprite = GetComponent<UISprite>();
        GetComponent<UIButton>().onClick.Add(new EventDelegate(() => buttonPressed()));
        SoundButtonState = soundsActive;
    }
}
