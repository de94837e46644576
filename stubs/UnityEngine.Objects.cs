// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms and
// behaviours with coroutines, written from the game's calls. Not the real engine: no rendering,
// rotation or scale in positions; a transform's world position is its parent's plus its own.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, whose == makes a destroyed object equal null, this stub keeps the default
    /// equality, so a destroyed object stays non-null.
    /// </summary>
    public class Object
    {
        private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        /// <summary>
        /// Copies a game object with its children and components; fields that point inside the
        /// copied hierarchy are pointed at the copies, as the engine does.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            GameObject copy = source.CloneInto(map);
            foreach (Component c in copy.GetComponentsInChildren<Component>(true))
            {
                foreach (FieldInfo f in Serialization.Fields(c.GetType()))
                {
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped))
                    {
                        f.SetValue(c, mapped);
                    }
                }
            }
            return (T)map[original];
        }

        /// <summary>
        /// Unlike Unity, which calls OnDisable and OnDestroy, this stub only detaches the object
        /// and stops its coroutines.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go)
            {
                go.transform.parent = null;
                GameObject.Roots.Remove(go);
                go.Deactivated();
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject.Components.Remove(c);
                (c as MonoBehaviour)?.StopAllCoroutines();
            }
        }
    }

    public sealed class GameObject : Object
    {
        /// <summary>The root objects of the loaded scene.</summary>
        internal static readonly List<GameObject> Roots = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();

        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            activeSelf = true;
            Roots.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform { get { return (Transform)Components[0]; } }

        public bool activeSelf { get; private set; }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was && !activeInHierarchy)
            {
                Deactivated();
            }
        }

        /// <summary>Coroutines stop when their object leaves the hierarchy's active part.</summary>
        internal void Deactivated()
        {
            foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true))
            {
                b.StopAllCoroutines();
            }
        }

        /// <summary>
        /// Unity calls Awake right away on a component added to an active object; this stub calls
        /// no message here.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            Serialization.FillDefaults(component);
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return Components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return Components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>Self first, then the children depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                Collect(found, includeInactive);
            }
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive)
        {
            found.AddRange(Components.OfType<T>());
            foreach (Transform child in transform.Children)
            {
                if (includeInactive || child.gameObject.activeSelf)
                {
                    child.gameObject.Collect(found, includeInactive);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        /// <summary>Every active object of the scene, depth first.</summary>
        internal static IEnumerable<GameObject> AllActive()
        {
            return Roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject);
        }

        /// <summary>
        /// Unity treats a name containing '/' as a path through the hierarchy; this stub only
        /// compares whole names.
        /// </summary>
        public static GameObject Find(string name)
        {
            return AllActive().FirstOrDefault(go => go.name == name);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return AllActive().FirstOrDefault(go => go.tag == tag);
        }

        internal GameObject CloneInto(Dictionary<Object, Object> map)
        {
            // Unity names a copy with "(Clone)" appended; this stub keeps the original name.
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component c in Components.Skip(1))
            {
                Component clone = c.Clone(copy);
                copy.Components.Add(clone);
                map[c] = clone;
            }
            foreach (Transform child in transform.Children)
            {
                child.gameObject.CloneInto(map).transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        internal virtual Component Clone(GameObject owner)
        {
            // The copy is shallow, so lists and arrays are shared between original and copy,
            // unlike Unity, which gives the copy its own serialized data.
            var clone = (Component)MemberwiseClone();
            clone.gameObject = owner;
            return clone;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;

        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition;

        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            // Unity keeps the world position when the parent changes; this stub keeps
            // localPosition, so the world position moves with the new parent.
            set
            {
                parentTransform?.Children.Remove(this);
                GameObject.Roots.Remove(gameObject);
                parentTransform = value;
                if (value != null)
                {
                    value.Children.Add(this);
                }
                else
                {
                    GameObject.Roots.Add(gameObject);
                }
            }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public int childCount { get { return Children.Count; } }

        public Transform GetChild(int index) { return Children[index]; }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        private List<CoroutineState> coroutines = new List<CoroutineState>();

        internal bool Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var state = new CoroutineState(routine);
            if (state.Step())
            {
                coroutines.Add(state);
            }
            return new Coroutine();
        }

        public void StopAllCoroutines()
        {
            coroutines.Clear();
        }

        internal void StepCoroutines()
        {
            foreach (CoroutineState state in coroutines.ToArray())
            {
                if (coroutines.Contains(state) && !state.Step())
                {
                    coroutines.Remove(state);
                }
            }
        }

        internal override Component Clone(GameObject owner)
        {
            var clone = (MonoBehaviour)base.Clone(owner);
            clone.coroutines = new List<CoroutineState>();
            clone.Started = false;
            return clone;
        }

        private sealed class CoroutineState
        {
            private readonly IEnumerator routine;
            private float resumeAt;

            public CoroutineState(IEnumerator routine) { this.routine = routine; }

            /// <summary>Runs the routine to its next yield unless it still waits; false when it ends.</summary>
            public bool Step()
            {
                if (Time.time < resumeAt)
                {
                    return true;
                }
                if (!routine.MoveNext())
                {
                    return false;
                }
                // Only WaitForSeconds delays the routine; any other yielded value, including a
                // nested routine, resumes it on the next frame, whereas Unity waits for a nested
                // routine to finish.
                resumeAt = routine.Current is WaitForSeconds wait ? Time.time + wait.Seconds : 0f;
                return true;
            }
        }
    }

    public sealed class Coroutine { }

    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class AsyncOperation { }

    /// <summary>
    /// What the engine's deserializer does for a scene: fills serializable fields that hold
    /// nothing (lists, arrays, strings, serializable classes such as events) and lets a scene's
    /// loader set fields, private ones included, by name.
    /// </summary>
    public static class Serialization
    {
        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static void FillDefaults(Component component)
        {
            foreach (FieldInfo f in Fields(component.GetType()))
            {
                Type type = f.FieldType;
                if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.GetValue(component) != null || typeof(Object).IsAssignableFrom(type))
                {
                    continue;
                }
                if (type == typeof(string))
                {
                    f.SetValue(component, string.Empty);
                }
                else if (type.IsArray)
                {
                    f.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type.IsGenericType ? type.GetGenericTypeDefinition() == typeof(List<>) : type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.Namespace.StartsWith("System"))
                {
                    f.SetValue(component, Activator.CreateInstance(type));
                }
            }
        }

        /// <summary>Sets a serialized field by name, as a scene file does; returns the target.</summary>
        public static T Set<T>(this T target, string field, object value) where T : Component
        {
            FieldInfo info = Fields(target.GetType()).FirstOrDefault(f => f.Name == field);
            if (info == null)
            {
                throw new ArgumentException(target.GetType().Name + " has no serialized field " + field);
            }
            info.SetValue(target, value);
            return target;
        }
    }
}
