/*
 * Registers the scene builders by build index, loads the main menu, runs one frame, and then reads
 * console lines until end of input, a quit command or Application.isQuitting. Blank lines are
 * skipped without an echo. Any other line is echoed and handed to Run, which maps it to a tap,
 * key, click, wait or show through EngineLoop.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The engine's part: registers the scenes, loads the main menu and turns typed commands into
/// taps, keys, clicks and time. Commands: tap NAME [N], key KEYCODE, click X Y, wait SECONDS,
/// show, quit.
/// </summary>
public static class Program
{
    public static void Register()
    {
        SceneManager.Register(0, "MainMenu", MainMenuScene.Build);
        for (uint level = 1; level <= 3; level++)
        {
            // Copying the level gives each lambda its own number. Capturing the shared loop
            // variable would make every level build with 4.
            uint number = level;
            SceneManager.Register((int)level, "Level" + level, () => LevelScene.Build(number));
        }
    }

    public static void Main()
    {
        Register();
        SceneManager.LoadScene(0);
        EngineLoop.Frame();
        string line;
        while (!Application.isQuitting && (line = Console.ReadLine()) != null)
        {
            // RemoveEmptyEntries makes repeated spaces produce no empty words, so "tap  Door"
            // works.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            if (words[0] == "quit")
            {
                break;
            }
            Run(words);
        }
    }

    private static void Run(string[] words)
    {
        // Numbers are parsed in the invariant culture, so "0.5" reads the same in any locale. A
        // malformed number throws out of Run, and Main does not catch it.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        switch (words[0])
        {
            // The when guards send commands that are too short to the default case, which prints
            // the usage.
            case "tap" when words.Length > 1:
                // GameObject.Find only returns active objects, so anything under an inactive
                // parent is reported as missing.
                GameObject target = GameObject.Find(words[1]);
                if (target == null)
                {
                    Console.WriteLine("No active object named " + words[1]);
                }
                else if (!EngineLoop.Tap(target, words.Length > 2 ? (int)Number(2) : 1))
                {
                    Console.WriteLine(words[1] + " took no tap (its tap, button or collider is off)");
                }
                break;
            // The key code is matched ignoring case; an unknown name falls through to the usage
            // line.
            case "key" when words.Length > 1 && Enum.TryParse(words[1], true, out KeyCode key):
                EngineLoop.Key(key);
                break;
            case "click" when words.Length > 2:
                EngineLoop.Click(new Vector2(Number(1), Number(2)));
                break;
            case "wait" when words.Length > 1:
                // Advances the engine by the given number of seconds.
                EngineLoop.Run(Number(1));
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("Commands: tap NAME [N], key KEYCODE, click X Y, wait SECONDS, show, quit");
                break;
        }
    }

    /// <summary>Every active object, indented by depth, with its text or sprite, alpha, place and collider.</summary>
    public static void Show()
    {
        Console.WriteLine("Scene " + SceneManager.GetActiveScene().name);
        foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
        {
            // Roots start at depth 1, so they are indented by two spaces.
            Show(root.transform, 1);
        }
        Console.WriteLine("Camera rect " + Camera.main.rect + ", coins " + GameGlobalSettings.CoinsCurrentValue);
    }

    private static void Show(Transform t, int depth)
    {
        // An inactive object is skipped together with its whole subtree.
        if (!t.gameObject.activeSelf)
        {
            return;
        }
        string line = new string(' ', depth * 2) + t.name;
        UILabel label = t.GetComponent<UILabel>();
        UISprite sprite = t.GetComponent<UISprite>();
        UIWidget widget = t.GetComponent<UIWidget>();
        UIPanel panel = t.GetComponent<UIPanel>();
        Collider2D collider = t.GetComponent<Collider2D>();
        if (label != null) line += " \"" + label.text + "\"";
        if (sprite != null) line += " [" + (sprite.enabled ? sprite.spriteName : "hidden") + "]";
        // A widget's alpha is shown in preference to a panel's, to two decimals, followed by the
        // world position as a Vector2.
        if (widget != null || panel != null) line += " alpha " + (widget != null ? widget.alpha : panel.alpha).ToString("0.00", CultureInfo.InvariantCulture) + " at " + (Vector2)t.position;
        if (collider != null) line += collider.enabled ? " collider on" : " collider off";
        Console.WriteLine(line);
        for (int i = 0; i < t.childCount; i++)
        {
            Show(t.GetChild(i), depth + 1);
        }
    }
}
