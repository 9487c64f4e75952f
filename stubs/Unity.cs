// Stand-in for the parts of the Unity engine that the scripts call, not the engine: plain objects
// with its lifecycle (Awake, Update, OnDestroy), prefab copies and scene loading. Host is the
// stand-in's own: the program that plays the engine's part registers scenes and runs frames there.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // Copies serialized fields; references to objects inside the original point at their copies.
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copies = new Dictionary<object, object>();
            var copy = Copy(original, copies);
            foreach (var (from, to) in copies.Where(pair => pair.Key is Component))
                for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            var value = field.GetValue(from);
                            field.SetValue(to, value != null && copies.TryGetValue(value, out var inner) ? inner : value);
                        }
            copy.transform.parent = parent;
            copy.Wake();
            return copy;
        }

        private static GameObject Copy(GameObject original, Dictionary<object, object> copies)
        {
            // The copy keeps the original's name in this stub, unlike Unity, which appends
            // (Clone).
            var copy = new GameObject(original.name) { active = original.active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1))
                copies[component] = copy.Add(component.GetType());
            foreach (var child in original.transform.children)
                Copy(child.gameObject, copies).transform.parent = copy.transform;
            return copy;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.scene.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal static List<GameObject> scene = new List<GameObject>();
        internal List<Component> components = new List<Component>();
        internal bool active = true;

        public Transform transform { get; }
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = null)
        {
            this.name = name;
            // Every object gets a RectTransform in this stub, while in Unity a plain new
            // GameObject has a Transform.
            transform = (Transform)Add(typeof(RectTransform));
            scene.Add(this);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Add(typeof(T));
            Wake();
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>
        /// Activating sends at most Awake in this stub, while Unity also sends OnEnable, and
        /// OnDisable on deactivation.
        /// </summary>
        public void SetActive(bool value)
        {
            active = value;
            Wake();
        }

        internal Component Add(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // Awake runs once, when the object is first active in the hierarchy.
        internal void Wake()
        {
            if (!activeInHierarchy)
                return;
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                behaviour.Send("Awake");
            }
            foreach (var child in transform.children.ToList())
                child.gameObject.Wake();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;

        /// <summary>
        /// Only non-public instance methods are found, so a public Awake or Update is never called
        /// in this stub, unlike Unity.
        /// </summary>
        internal void Send(string message) =>
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class Transform : Component
    {
        private Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentTransform;
            set
            {
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform { public Vector2 anchoredPosition; }

    public record struct Vector2(float x, float y);

    public class CanvasGroup : Component { public float alpha = 1f; }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    // The host sets anyKeyDown for one frame.
    public static class Input { public static bool anyKeyDown; }

    public class SerializeField : Attribute { }

    public static class Time
    {
        internal static int frame;
        /// <summary>
        /// This stub uses a fixed 0.02 s per frame, while Unity gives the measured time of the last
        /// frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => frame * deltaTime;
    }

    public static class Host
    {
        internal static Dictionary<int, Action> scenes = new Dictionary<int, Action>();

        public static void RegisterScene(int buildIndex, Action build) => scenes[buildIndex] = build;

        // One frame; continuations run inside it, on this thread, whatever context the caller has.
        public static void Frame()
        {
            var callerContext = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            Time.frame++;
            // Start is never sent in this stub, unlike Unity, which calls it before a behaviour's
            // first Update.
            foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled))
                behaviour.Send("Update");
            DG.Tweening.DOTween.Update();
            UnityAsync.Awaiter.Update();
            Input.anyKeyDown = false;
            SynchronizationContext.SetSynchronizationContext(callerContext);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public record struct Scene(int buildIndex);

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        private static Scene activeScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => activeScene;

        // Destroys the current scene's objects, then builds the one registered for buildIndex, if any.
        public static void LoadScene(int buildIndex)
        {
            foreach (var component in GameObject.scene.SelectMany(o => o.components))
            {
                if (component is MonoBehaviour { awoken: true } behaviour)
                    behaviour.Send("OnDestroy");
                component.destroyed = true;
            }
            GameObject.scene.Clear();
            activeScene = new Scene(buildIndex);
            if (Host.scenes.TryGetValue(buildIndex, out var build))
                build();
            // The new scene is built and sceneLoaded is raised before LoadScene returns in this
            // stub, while Unity completes the load in the next frame.
            sceneLoaded?.Invoke(activeScene, LoadSceneMode.Single);
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Component { public float fillAmount; }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private Action listeners;
            public void AddListener(Action listener) => listeners += listener;
            public void Invoke() => listeners?.Invoke();
        }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component { public string text; }
}
