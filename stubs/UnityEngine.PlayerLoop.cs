// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): the player loop that
// starts and updates behaviours, runs coroutines and scene loads frame by frame, and the frame's
// input (keys, mouse, taps). The example program and the tests drive it through EngineLoop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TouchScript.Gestures;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The engine's side of a run: frames, taps, clicks, keys and waiting.</summary>
    public static class EngineLoop
    {
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static List<Action> later = new List<Action>();
        private static Action beforeUpdate;

        /// <summary>Runs an action at the start of the next frame.</summary>
        public static void Later(Action action)
        {
            later.Add(action);
        }

        public static void Frame()
        {
            SceneManager.LoadPending();
            Time.frameCount++;
            List<Action> due = later;
            later = new List<Action>();
            due.ForEach(a => Guard(a, "deferred call"));
            foreach (MonoBehaviour b in Running())
            {
                if (!b.Started && Runs(b))
                {
                    b.Started = true;
                    if (Send(b, "Start") is System.Collections.IEnumerator routine)
                    {
                        b.StartCoroutine(routine);
                    }
                }
            }
            Guard(beforeUpdate ?? (() => { }), "tap");
            beforeUpdate = null;
            foreach (MonoBehaviour b in Running())
            {
                if (b.Started && Runs(b))
                {
                    Send(b, "Update");
                }
            }
            foreach (MonoBehaviour b in Running())
            {
                Guard(b.StepCoroutines, b.name + " coroutine");
            }
            Input.EndFrame();
        }

        public static void Run(float seconds)
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// A tap: the press on the object's spot in one frame, the release in the next, when the
        /// object's Nth TapGesture is raised (and, for a single tap, its UIButton clicked). Only an
        /// active object with its collider (if any) on takes it; false when nothing took it.
        /// </summary>
        public static bool Tap(GameObject target, int count = 1)
        {
            Press(Camera.main != null ? Camera.main.WorldToScreenPoint(target.transform.position) : target.transform.position);
            bool taken = false;
            beforeUpdate = () =>
            {
                Collider2D collider = target.GetComponent<Collider2D>();
                if (!target.activeInHierarchy || collider != null && !collider.enabled)
                {
                    return;
                }
                TapGesture[] gestures = target.GetComponents<TapGesture>();
                UIButton button = target.GetComponent<UIButton>();
                if (gestures.Length >= count && gestures[count - 1].enabled)
                {
                    taken = true;
                    gestures[count - 1].Raise();
                }
                if (count == 1 && button != null && button.enabled)
                {
                    taken = true;
                    EventDelegate.Execute(button.onClick);
                }
            };
            Frame();
            return taken;
        }

        /// <summary>A press and release at a screen point, over two frames.</summary>
        public static void Click(Vector2 screenPoint)
        {
            Press(screenPoint);
            Frame();
        }

        public static void Key(KeyCode key)
        {
            Input.KeysDown.Add(key);
            Frame();
        }

        private static void Press(Vector3 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.MouseDown = true;
            Frame();
        }

        private static bool Runs(MonoBehaviour b)
        {
            return b.enabled && b.gameObject.activeInHierarchy && b.gameObject.Components.Contains(b);
        }

        private static MonoBehaviour[] Running()
        {
            return GameObject.AllActive().SelectMany(go => go.GetComponents<MonoBehaviour>()).ToArray();
        }

        /// <summary>Calls the most derived method of that name, as the engine's messages do.</summary>
        private static object Send(MonoBehaviour target, string message)
        {
            Type type = target.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            object result = null;
            Guard(() => result = method?.Invoke(target, null), target.name + "." + message);
            return result;
        }

        /// <summary>As the engine does, an exception is logged and the frame goes on.</summary>
        private static void Guard(Action action, string where)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError(where + ": " + ((e as TargetInvocationException)?.InnerException ?? e).Message);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get { return 0.02f; } }

        public static int frameCount { get; internal set; }

        public static float time { get { return frameCount * deltaTime; } }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        internal static bool MouseDown;

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }

        /// <summary>A press lasts one frame here, so held and just pressed are the same.</summary>
        public static bool GetMouseButton(int button) { return button == 0 && MouseDown; }

        public static bool GetMouseButtonDown(int button) { return button == 0 && MouseDown; }

        internal static void EndFrame()
        {
            KeysDown.Clear();
            MouseDown = false;
        }
    }

    public enum KeyCode
    {
        Backspace, Escape, Space, Menu, L
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() { return GameObject.Roots.ToArray(); }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        private static Scene active;
        private static int? pending;

        /// <summary>The build settings: which scene a build index loads and what builds it.</summary>
        public static void Register(int buildIndex, string name, Action build)
        {
            scenes[buildIndex] = (name, build);
        }

        public static Scene GetActiveScene() { return active; }

        /// <summary>The scene replaces the loaded one at the start of the next frame.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (!scenes.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded: it is not in the build settings");
                return null;
            }
            pending = sceneBuildIndex;
            return new AsyncOperation();
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadSceneAsync(sceneBuildIndex);
            LoadPending();
        }

        internal static void LoadPending()
        {
            if (pending == null)
            {
                return;
            }
            int index = pending.Value;
            pending = null;
            foreach (GameObject root in GameObject.Roots.ToArray())
            {
                Object.DestroyImmediate(root);
            }
            active = new Scene { name = scenes[index].name };
            scenes[index].build();
        }
    }
}
