// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour): only what the scripts, the example host and the tests call. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        DontSave = 52,
        HideAndDontSave = 61
    }

    /// <summary>
    /// Base of every engine object; a destroyed object equals null.
    /// </summary>
    public class Object
    {
        private string _name = string.Empty;
        internal bool destroyed;

        public HideFlags hideFlags;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }

            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);

        /// <summary>
        /// Gives the bare name, where Unity's ToString adds the type in parentheses after it.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            Cloner.Clone(original, parent, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Clone(original, null, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent)
            where T : Object => Cloner.Clone(original, parent, position, rotation);

        /// <summary>
        /// Takes effect at the end of the frame, or t seconds of game time later.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj == null)
            {
                return;
            }

            Engine.QueueDestroy(obj, Time.time + t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                // For a child object this marks its root as kept, whereas Unity keeps only root
                // objects and for a child logs a warning and keeps nothing.
                go.transform.root.gameObject.dontDestroyOnLoad = true;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Engine.AllObjects())
            {
                if (!go.inScene || !go.activeInHierarchy)
                {
                    continue;
                }

                foreach (var c in go.components)
                {
                    if (c is T found)
                    {
                        return found;
                    }
                }
            }

            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool dontDestroyOnLoad;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            // Every object made in code gets a RectTransform here, where Unity gives it a plain
            // Transform.
            var rect = new RectTransform();
            Attach(rect);
            Engine.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// True unless the object belongs to a prefab, which is kept out of the scene.
        /// </summary>
        internal bool inScene => !transform.root.gameObject.isPrefab;

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }

            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            Engine.ActiveChanged(this, wasActive);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.type) == null)
                {
                    AddComponent(require.type);
                }
            }

            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            Engine.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            var own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }

            // Inactive children are searched too, unlike Unity's GetComponentInChildren without
            // includeInactive, which passes over inactive objects.
            foreach (Transform child in transform)
            {
                var found = child.gameObject.GetComponentInChildren<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value)
                {
                    return;
                }

                enabledField = value;
                if (this is MonoBehaviour mono)
                {
                    Engine.EnabledChanged(mono);
                }
            }
        }

        public bool isActiveAndEnabled => enabledField && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool onEnableCalled;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }

            return Engine.StartCoroutine(this, routine);
        }

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public static void print(object message) => Debug.Log(message);
    }
}
