// Stand-in for the Unity engine (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour,
// the serialization attributes and the coroutine yield instructions. Written from the game's call sites;
// the engine behaviour behind them lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal int _id = ++s_nextId;
        // Set when the scene was reset (or the object replaced): the object then equals null.
        internal bool _destroyed;
        string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }

        internal static bool IsNull(Object o) => (object)o == null || o._destroyed;

        public static implicit operator bool(Object exists) => !IsNull(exists);

        // Unity's fake null: a destroyed object compares equal to null.
        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override string ToString() => name + " (" + GetType().Name + ")";

        // Destroys an asset (a material): it then equals null.
        public static void Destroy(Object obj)
        {
            // The object equals null at once here, while Unity delays destruction until after the
            // current Update loop; for a GameObject, only the object itself is flagged, not its
            // components or children.
            if (!IsNull(obj)) obj._destroyed = true;
        }

        // A copy of a plain asset (Sprite, TextAsset, ...) for Instantiate.
        internal Object ShallowCopy()
        {
            var o = (Object)MemberwiseClone();
            o._id = ++s_nextId;
            return o;
        }

        // Keeps the original's local position under the new parent (Unity's instantiateInWorldSpace = false).
        public static T Instantiate<T>(T original, Transform parent) where T : Object
            => (T)Engine.Clone(original, parent, false, default, Quaternion.identity);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Engine.Clone(original, parent, true, position, rotation);
    }

    public class Component : Object
    {
        internal GameObject _go;

        public GameObject gameObject => _go;
        public Transform transform => _go?.transform;

        public override string name
        {
            get => _go != null ? _go.name : base.name;
            set { if (_go != null) _go.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => _go.GetComponent<T>();
        public bool CompareTag(string tag) => _go.CompareTag(tag);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        // True between the engine's OnEnable and OnDisable calls for this behaviour.
        internal bool _live;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Engine.Refresh(this);
            }
        }

        internal bool isActiveAndEnabled => _live;

        // Hooks for the stand-in's own components (EventSystem, VideoPlayer); run with OnEnable/OnDisable.
        internal virtual void OnEngineEnable() { }
        internal virtual void OnEngineDisable() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }

        // A type list that holds typeof(RectTransform) makes the object's transform a RectTransform.
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var t = new Transform();
            t._go = this;
            transform = t;
            _components.Add(t);
            Engine.Register(this);
            if (components != null)
                foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || _destroyed) return false;
                var p = transform._parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object is silently ignored here, where Unity throws a
            // MissingReferenceException.
            if (_activeSelf == value || _destroyed) return;
            _activeSelf = value;
            Engine.RefreshTree(this);
        }

        internal void SetActiveRaw(bool value) => _activeSelf = value;

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => AddComponentInternal(componentType, true);

        internal Component AddComponentInternal(Type type, bool applyDefaults)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                throw new ArgumentException("AddComponent: " + type + " is not a concrete Component type");
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform)) return MakeRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            _components.Add(c);
            if (applyDefaults) Engine.ApplySerializedDefaults(c);
            Engine.Refresh(c);
            return c;
        }

        // Replaces the plain Transform by a RectTransform that takes over its place in the hierarchy.
        RectTransform MakeRectTransform()
        {
            if (transform is RectTransform existing) return existing;
            var old = transform;
            var rt = new RectTransform();
            rt._go = this;
            rt.TakeOver(old);
            _components[0] = rt;
            transform = rt;
            old._destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in _components)
                if (!c._destroyed && c is T t) return t;
            return default;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in _components)
                if (!c._destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        /// <summary>
        /// This stub drops min and max, which Unity keeps as public fields for the Inspector's
        /// slider.
        /// </summary>
        public RangeAttribute(float min, float max) { }
    }

    // Returned by StartCoroutine; the engine keeps the iterator and where it waits.
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal CoroutineWait wait;
        internal double resumeAt;
        internal long yieldFrame;
        internal bool done;
    }

    internal enum CoroutineWait { NextFrame, Seconds, FixedUpdate, EndOfFrame }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate { }

    public sealed class WaitForEndOfFrame { }
}
