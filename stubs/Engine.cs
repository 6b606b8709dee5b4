// Stand-in for the Unity engine (UnityEngine): the player loop. The static class Engine is the host API
// (not Unity's): scene loading, frames, a text dump that stands in for the renderer. Also Time and Debug.
// Message methods (Awake, OnEnable, Start, FixedUpdate, Update, OnDisable, OnTriggerEnter2D) are found by
// name through reflection, as Unity does: the game declares them private and non-virtual.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static int s_suspend;
        static long s_frame;
        static double s_fixedAccumulator;

        // Unscaled duration of one frame, in seconds.
        public static float FrameTime { get; set; } = 1f / 60f;

        // Forgets every object, coroutine, time, input and selection; re-reads PlayerPrefs from disk.
        public static void Reset()
        {
            foreach (var go in s_objects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            s_objects.Clear();
            s_coroutines.Clear();
            s_suspend = 0;
            s_frame = 0;
            s_fixedAccumulator = 0;
            FrameTime = 1f / 60f;
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            EventSystem.ResetStatic();
            Physics2DWorld.Reset();
            Debug.ErrorCount = 0;
            PlayerPrefs.Reload();
        }

        // Runs build with the lifecycle held back, then wakes every object active in the hierarchy in
        // creation order (per component Awake, then OnEnable), like Unity loading a scene.
        public static void LoadScene(Action build)
        {
            s_suspend++;
            try { build?.Invoke(); }
            finally { s_suspend--; }
            if (s_suspend > 0) return;
            foreach (var go in s_objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go._components.ToArray()) Refresh(c);
            }
        }

        public static void Frame()
        {
            s_frame++;
            Time.BeginFrame(FrameTime);

            foreach (var mb in LiveBehaviours()) EnsureStarted(mb);

            if (Time.timeScale > 0f && Time.fixedDeltaTime > 0f)
            {
                s_fixedAccumulator += Time.deltaTime;
                // Unity caps the fixed steps per frame through Time.maximumDeltaTime; this loop
                // has no cap and runs as many steps as the accumulated time allows.
                while (s_fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
                {
                    s_fixedAccumulator -= Time.fixedDeltaTime;
                    FixedStep();
                }
            }

            foreach (var go in s_objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go._components.ToArray())
                        if (c is Video.VideoPlayer vp) vp.Tick(Time.unscaledDeltaTime);

            foreach (var mb in LiveBehaviours())
            {
                if (!mb._live) continue;
                EnsureStarted(mb);
                if (mb._live) Send(mb, "Update");
            }
            Resume(CoroutineWait.NextFrame);
            Resume(CoroutineWait.Seconds);

            Resume(CoroutineWait.EndOfFrame);
            Input.EndFrame();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        // Runs frames until s seconds of unscaled time have passed.
        public static void Seconds(float s)
        {
            Frames((int)Math.Ceiling(s / FrameTime - 1e-6));
        }

        // First object (in creation order, active or not) with this name, or null.
        public static GameObject Find(string name)
        {
            foreach (var go in s_objects)
                if (!go._destroyed && go.name == name) return go;
            return null;
        }

        // What the screen shows: every object active in the hierarchy, in hierarchy order, indented by
        // depth, with its Image sprite in [brackets] and its Text/TMP_Text text in quotes. Objects with
        // nothing to show are left out; their children are still listed.
        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (var go in s_objects)
                if (go.transform._parent == null) DumpTree(go, 0, sb);
            return sb.ToString();
        }

        static void DumpTree(GameObject go, int depth, StringBuilder sb)
        {
            if (!go.activeInHierarchy) return;
            string sprite = null, text = null;
            foreach (var c in go._components)
            {
                if (c is Image img && img.enabled && img.sprite != null) sprite = img.sprite.name;
                else if (c is Text t && t.enabled && !string.IsNullOrEmpty(t.text)) text = t.text;
                else if (c is TMPro.TMP_Text tt && tt.enabled && !string.IsNullOrEmpty(tt.text)) text = tt.text;
            }
            if (sprite != null || text != null)
            {
                sb.Append(' ', depth * 2).Append(go.name);
                if (sprite != null) sb.Append(" [").Append(sprite).Append(']');
                if (text != null) sb.Append(": \"").Append(text.Replace("\r", "").Replace("\n", "\\n")).Append('"');
                sb.AppendLine();
            }
            foreach (var child in go.transform._children.ToArray()) DumpTree(child.gameObject, depth + 1, sb);
        }

        // ---- objects and lifecycle ----

        internal static void Register(GameObject go) => s_objects.Add(go);

        internal static List<GameObject> Objects => s_objects;

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in s_objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go._components)
                        if (c is MonoBehaviour mb && mb._live) list.Add(mb);
            return list;
        }

        static void EnsureStarted(MonoBehaviour mb)
        {
            if (mb._started || !mb._live || mb._destroyed) return;
            mb._started = true;
            // A Start declared as an IEnumerator only has its enumerator created here and none of
            // its body runs, whereas Unity runs such a Start as a coroutine.
            Send(mb, "Start");
        }

        // Brings one component's lifecycle in line with its object's state: Awake the first time the object
        // is active in the hierarchy, OnEnable/OnDisable as enabled && activeInHierarchy changes.
        internal static void Refresh(Component c)
        {
            if (s_suspend > 0 || c._destroyed || !(c is Behaviour b)) return;
            var go = c._go;
            if (go == null) return;
            var mb = b as MonoBehaviour;
            if (mb != null && !mb._awoken && go.activeInHierarchy)
            {
                mb._awoken = true;
                Send(mb, "Awake");
            }
            bool live = b.enabled && go.activeInHierarchy && !b._destroyed;
            if (live && !b._live)
            {
                b._live = true;
                b.OnEngineEnable();
                if (mb != null) Send(mb, "OnEnable");
            }
            else if (!live && b._live)
            {
                b._live = false;
                if (mb != null) Send(mb, "OnDisable");
                b.OnEngineDisable();
            }
        }

        // Refresh for an object and everything below it; coroutines of objects that left the hierarchy stop.
        internal static void RefreshTree(GameObject go)
        {
            if (s_suspend > 0 || go == null || go._destroyed) return;
            foreach (var c in go._components.ToArray()) Refresh(c);
            if (!go.activeInHierarchy) StopCoroutines(go, null);
            foreach (var t in go.transform._children.ToArray()) RefreshTree(t.gameObject);
        }

        // ---- message methods ----

        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        static readonly Type[] s_triggerArgs = { typeof(Collider2D) };

        static MethodInfo FindMessage(Type type, string name, Type[] args)
        {
            if (s_messages.TryGetValue((type, name), out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, args, null);
            s_messages[(type, name)] = m;
            return m;
        }

        internal static void Send(MonoBehaviour mb, string name)
        {
            var m = FindMessage(mb.GetType(), name, Type.EmptyTypes);
            if (m != null) Invoke(m, mb, null);
        }

        internal static void SendTrigger(MonoBehaviour mb, Collider2D other)
        {
            var m = FindMessage(mb.GetType(), "OnTriggerEnter2D", s_triggerArgs);
            if (m != null) Invoke(m, mb, new object[] { other });
        }

        // Like Unity, an exception in a message method is logged and the frame goes on.
        static void Invoke(MethodInfo m, object target, object[] args)
        {
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // ---- the frame's phases ----

        static void FixedStep()
        {
            // Only deltaTime is switched: Time.time still reads the frame's time inside
            // FixedUpdate, whereas Unity returns Time.fixedTime there.
            float frameDelta = Time.deltaTime;
            Time.deltaTime = Time.fixedDeltaTime; // as in Unity, deltaTime reads fixedDeltaTime in the fixed step
            foreach (var mb in LiveBehaviours())
            {
                if (!mb._live) continue;
                EnsureStarted(mb);
                if (mb._live) Send(mb, "FixedUpdate");
            }
            Physics2DWorld.Step(Time.fixedDeltaTime);
            Resume(CoroutineWait.FixedUpdate);
            Time.deltaTime = frameDelta;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (owner._go == null || !owner._go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            s_coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (c.done) return; // stopped while it ran (its object was deactivated)
            if (!more) { c.done = true; return; }
            c.yieldFrame = s_frame;
            switch (c.routine.Current)
            {
                case null: c.wait = CoroutineWait.NextFrame; break;
                case WaitForSeconds w: c.wait = CoroutineWait.Seconds; c.resumeAt = Time.s_time + w.seconds; break;
                case WaitForFixedUpdate _: c.wait = CoroutineWait.FixedUpdate; break;
                case WaitForEndOfFrame _: c.wait = CoroutineWait.EndOfFrame; break;
                // Unity can also wait on a nested coroutine, an IEnumerator or a
                // CustomYieldInstruction; here any such value logs an error and the routine
                // resumes next frame.
                default:
                    Debug.LogError("The stand-in engine cannot wait for " + c.routine.Current.GetType().Name + " in a coroutine; it resumes next frame");
                    c.wait = CoroutineWait.NextFrame;
                    break;
            }
        }

        static void Resume(CoroutineWait wait)
        {
            var ready = new List<Coroutine>();
            foreach (var c in s_coroutines)
                if (!c.done && c.wait == wait && IsReady(c)) ready.Add(c);
            foreach (var c in ready)
                if (!c.done) Step(c);
            s_coroutines.RemoveAll(c => c.done);
        }

        static bool IsReady(Coroutine c)
        {
            switch (c.wait)
            {
                case CoroutineWait.NextFrame: return c.yieldFrame < s_frame;
                case CoroutineWait.Seconds: return c.yieldFrame < s_frame && Time.s_time + 1e-6 >= c.resumeAt;
                default: return true;
            }
        }

        static void StopCoroutines(GameObject go, MonoBehaviour owner)
        {
            foreach (var c in s_coroutines)
                if (owner != null ? c.owner == (object)owner : c.owner._go == go) c.done = true;
        }

        // ---- serialized fields and Instantiate ----

        static readonly Dictionary<Type, FieldInfo[]> s_serialized = new Dictionary<Type, FieldInfo[]>();

        // Fields that Unity's serializer keeps: public or [SerializeField], not static/readonly/[NonSerialized],
        // of a type it can store.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_serialized.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                        && IsSerializable(f.FieldType))
                        list.Add(f);
            return s_serialized[type] = list.ToArray();
        }

        static bool IsSerializable(Type t)
        {
            // Every value type counts as serializable here, whereas Unity keeps a custom struct
            // only when it is marked [Serializable].
            if (t.IsValueType || t == typeof(string) || t.IsArray) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (IsList(t)) return true;
            return t.IsClass && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false)
                && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // What Unity's loader leaves in a new component: strings "" and lists empty, never null.
        internal static void ApplySerializedDefaults(Component c)
        {
            foreach (var f in SerializedFields(c.GetType()))
            {
                // Null arrays and null fields of [Serializable] classes stay null here, whereas
                // Unity's loader gives them an empty array and a new instance.
                if (f.GetValue(c) != null) continue;
                if (f.FieldType == typeof(string)) f.SetValue(c, "");
                else if (IsList(f.FieldType)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        internal static Object Clone(Object original, Transform parent, bool worldPlacement, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?._go;
            if (srcGo == null)
            {
                var asset = original is Material mat ? new Material(mat) : original.ShallowCopy();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            s_suspend++;
            try
            {
                copy = CloneTree(srcGo, map);
                foreach (var pair in map)
                    if (pair.Key is Component src && !(src is Transform))
                        foreach (var f in SerializedFields(src.GetType()))
                            f.SetValue(pair.Value, CopyValue(f.GetValue(src), map));
                copy.name = srcGo.name + "(Clone)";
                var t = copy.transform;
                if (worldPlacement)
                {
                    t.SetParentRaw(parent);
                    t.position = position;
                    t.worldAngle = rotation.ZAngle();
                }
                else if (parent != null) t.SetParentRaw(parent); // keeps the original's local placement
                else
                {
                    t.localPosition = srcGo.transform.position;
                    t._localAngle = srcGo.transform.worldAngle;
                }
            }
            finally { s_suspend--; }
            RefreshTree(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name);
            if (src.transform is RectTransform srcRect)
            {
                go.AddComponentInternal(typeof(RectTransform), false);
                ((RectTransform)go.transform).CopyLayoutFrom(srcRect);
            }
            go.SetActiveRaw(src.activeSelf);
            go.tag = src.tag;
            go.transform.localPosition = src.transform.localPosition;
            go.transform._localAngle = src.transform._localAngle;
            map[src] = go;
            map[src.transform] = go.transform;
            for (int i = 1; i < src._components.Count; i++)
            {
                var c = src._components[i];
                if (!c._destroyed) map[c] = go.AddComponentInternal(c.GetType(), false);
            }
            foreach (var child in src.transform._children)
                if (!child.gameObject._destroyed)
                    CloneTree(child.gameObject, map).transform.SetParentRaw(go.transform);
            return go;
        }

        // A serialized value for the copy: references into the original hierarchy point to the copy,
        // lists, arrays and serializable classes are new, events get their own listener list;
        // anything else is shared.
        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case UnityEventBase e:
                    return e.CopyForClone(v => CopyValue(v, map));
                case Array a when a.Rank == 1:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when IsList(value.GetType()):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
                case var o when !o.GetType().IsValueType && !(o is string) && IsSerializable(o.GetType()):
                    var clone = Activator.CreateInstance(o.GetType(), true);
                    foreach (var f in SerializedFields(o.GetType())) f.SetValue(clone, CopyValue(f.GetValue(o), map));
                    return clone;
                default:
                    return value;
            }
        }
    }

    public static class Time
    {
        internal static double s_time;

        // Scaled time since Engine.Reset.
        public static float time => (float)s_time;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;

        internal static void BeginFrame(float frameTime)
        {
            unscaledDeltaTime = frameTime;
            deltaTime = frameTime * timeScale;
            s_time += deltaTime;
        }

        internal static void Reset()
        {
            s_time = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    // Writes to standard error. Log and LogWarning print only when the environment variable HIVE_LOG is
    // set; LogError always prints. ErrorCount (host API) counts errors and exceptions since Engine.Reset.
    public static class Debug
    {
        public static int ErrorCount { get; internal set; }

        static bool Verbose => !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HIVE_LOG"));

        public static void Log(object message)
        {
            if (Verbose) Console.Error.WriteLine("[Log] " + message);
        }

        public static void LogWarning(object message)
        {
            if (Verbose) Console.Error.WriteLine("[Warning] " + message);
        }

        public static void LogError(object message)
        {
            ErrorCount++;
            Console.Error.WriteLine("[Error] " + message);
        }

        /// <summary>
        /// Internal here, while Unity's Debug.LogException is public, so game code cannot call it.
        /// </summary>
        internal static void LogException(Exception e)
        {
            ErrorCount++;
            Console.Error.WriteLine("[Exception] " + e);
        }
    }
}
