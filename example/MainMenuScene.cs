/*
 * Builds the main menu in code: a camera, a root holding MainMenuBuilder, the atlas, a start menu
 * with its show and hide fades, an inactive exit menu, the intro, and the lobby of level doors.
 * The intro's logo panel starts transparent, and its two parts are given position tweens that
 * slide them in from one screen height below and above. The services and menu buttons are handed
 * to the builder through chained Set calls.
 */
using TouchScript.Gestures;
using UnityEngine;
using static SceneKit;

/// <summary>
/// Build index 0, "MainMenu": the start menu, the exit menu, the lobby of level doors and the
/// services, all under MainMenuBuilder.
/// </summary>
public static class MainMenuScene
{
    public static void Build()
    {
        Camera();
        GameObject root = Node("MainMenu");
        MainMenuBuilder builder = Add<MainMenuBuilder>(root);
        Atlas(root);

        GameObject startMenu = Node("StartMenu", root);
        Add<UIPanel>(startMenu);
        // The start menu gets a 0-to-1 fade, then a 1-to-0 fade.
        Fade(startMenu, 0, 1);
        Fade(startMenu, 1, 0);

        // The exit menu is built inactive.
        GameObject exitMenu = Node("ExitMenu", root, active: false);

        GameObject intro = Node("Intro", root);
        GameObject logo = Node("Logo", intro, 0, 300);
        UIPanel logoPanel = Add<UIPanel>(logo);
        // The logo starts fully transparent.
        logoPanel.alpha = 0;

        // The raising part moves from 1080 below to the origin, and the falling part from 1080
        // above, both over 1.5 seconds. The logo's tween fades from 1 to 0 over 2 seconds.
        builder
            .Set("advertiesmentManager", Ads(root))
            .Set("levelLoader", Loader(root))
            .Set("lobby", Lobby(root))
            .Set("purchaser", Add<Purchaser>(Node("Purchaser", root)))
            .Set("logger", Logger(root))
            .Set("soundsManager", Sounds(root))
            .Set("coroutineExecuter", Add<CoroutineExecuter>(Node("Coroutines", root)))
            .Set("ratioFixer", Add<RatioFixer>(Node("RatioFixer", root)))
            .Set("startMenu", startMenu)
            .Set("playButton", Button("Play", startMenu, 0, 0))
            .Set("removeAdsButton", Button("RemoveAds", startMenu, 0, -150))
            .Set("moreGamesButton", Button("MoreGames", startMenu, -300, -300))
            .Set("faceBookButton", Button("Facebook", startMenu, 300, -300))
            .Set("rateButton", Button("Rate", startMenu, 0, -300))
            .Set("exitMenu", exitMenu)
            .Set("cancelButton", Button("Cancel", exitMenu, -150, 0))
            .Set("exitButton", Button("Exit", exitMenu, 150, 0))
            .Set("soundButton", Add<SoundButton>(Button("SoundButton", root, 850, 450).gameObject))
            .Set("raisingPartTween", Move(Node("RaisingPart", intro), new Vector3(0, -1080, 0), Vector3.zero, 1.5f))
            .Set("fallingPartTween", Move(Node("FallingPart", intro), new Vector3(0, 1080, 0), Vector3.zero, 1.5f))
            .Set("logoWidget", logoPanel)
            .Set("logoTweenAlpha", Fade(logo, 1, 0, 2f));
    }

    /// <summary>
    /// Hidden until Play. Doors are locked (sprite, collider, tap and button off) until the lobby
    /// unlocks them; door N loads level N.
    /// </summary>
    private static Lobby Lobby(GameObject root)
    {
        // The lobby is built inactive, with a panel and the show-then-hide fade pair.
        GameObject go = Node("Lobby", root, active: false);
        Add<UIPanel>(go);
        Fades(go);
        Lobby lobby = Add<Lobby>(go);

        GameObject scroll = Node("ScrollPanel", go);
        Add<UIPanel>(scroll);
        // The three callbacks fix the number of doors, and door i + 1 calls LoadCamera(i + 1).
        EventDelegate.Callback[] loads = { lobby.LoadCamera1, lobby.LoadCamera2, lobby.LoadCamera3 };
        var doors = List<GameObject>();
        for (int i = 0; i < loads.Length; i++)
        {
            // Doors sit 600 units apart inside the scroll panel, at x = 0, 600 and 1200.
            GameObject door = Node("Door" + (i + 1), scroll, 600 * i, 0);
            // The sprite, the 300 by 500 collider, the tap and the button all start disabled.
            Sprite(door, "Door").enabled = false;
            Box(door, 300, 500).enabled = false;
            Add<TapGesture>(door).enabled = false;
            UIButton button = Add<UIButton>(door);
            // loads[i] is read during the loop, so each door's delegate keeps its own callback.
            button.onClick.Add(new EventDelegate(loads[i]));
            button.enabled = false;
            doors.Add(door);
        }

        return lobby
            .Set("doors", doors)
            .Set("scrollPanel", scroll.GetComponent<UIPanel>())
            .Set("backButton", Button("LobbyBack", go, -850, 450).gameObject)
            .Set("rightButton", Button("LobbyRight", go, 850, 0))
            .Set("leftButton", Button("LobbyLeft", go, -850, 0));
    }
}
