// Stand-in for the Unity engine's core (UnityEngine): objects, components and the transform hierarchy,
// MonoBehaviour messages, coroutines and Invoke, the frame loop and Time, Debug, Application, Screen, Input,
// PlayerPrefs, Resources, JsonUtility and the inspector attributes. Plain, but real where the game's logic rests
// on it. The host drives it through UnityEngine.StandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName;
        internal bool destroyed, destroyQueued;

        public virtual string name { get => objectName; set => objectName = value; }
        public int GetInstanceID() => id;

        internal static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b)
        {
            bool aa = Alive(a), ba = Alive(b);
            if (!aa || !ba) return aa == ba;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
        public override int GetHashCode() => id;
        public override string ToString() => (name ?? "") + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => (T)Clone.Instantiate(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Clone.Instantiate(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Clone.Instantiate(original, parent, true, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!Alive(obj)) return;
            if (t > 0f) { Engine.delayedDestroys.Add((Time.time + t, obj)); return; }
            if (obj.destroyQueued) return;
            obj.destroyQueued = true;
            Engine.destroyQueue.Add(obj);
        }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            // A child object is handled by moving its root to the kept scene; Unity only logs a
            // warning for an object that isn't a root and leaves it alone.
            Transform root = go.transform.root;
            root.gameObject.MoveToScene(SceneManager.DontDestroyScene);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Engine.FindAll(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T)).Cast<T>().ToArray();
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum Space { World, Self }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene.Data sceneData;
        internal bool isPrefab;
        bool activeSelfValue = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            isPrefab = Engine.buildingPrefab > 0;
            AddInternal(typeof(RectTransform).IsAssignableFrom(components.FirstOrDefault() ?? typeof(object)) ? typeof(RectTransform) : typeof(Transform));
            if (!isPrefab) MoveToScene(SceneManager.buildingScene ?? SceneManager.activeData);
            if (!isPrefab) SceneManager.buildingScene?.built.Add(this);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag, whereas Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any number is accepted, while Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => !destroyed && !isPrefab && activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        internal void MoveToScene(Scene.Data data)
        {
            if (sceneData == data) return;
            sceneData?.roots.Remove(this);
            sceneData = data;
            data?.roots.Add(this);
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            bool now = activeInHierarchy;
            if (!was && now) Engine.Activate(this);
            else if (was && !now) Engine.Deactivate(this);
        }

        internal Component AddInternal(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.owner = this;
            components.Add(c);
            Engine.all.Add(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            Component c = AddInternal(t);
            if (Engine.suspendAwake == 0 && activeInHierarchy) Engine.AwakeComponent(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => Alive(c) && t.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => Alive(c) && c is T).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents<T>());
            foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
                if (Alive(b)) received |= Messages.Send(b, method, value, true);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + method + " has no receiver!");
        }

        public static GameObject Find(string name) =>
            Engine.LiveObjects().FirstOrDefault(g => g.activeInHierarchy && (name.Contains("/") ? Engine.PathOf(g).EndsWith(name.TrimStart('/')) : g.name == name));
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public bool CompareTag(string t) => owner.tag == t;
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, enableCalled, started;
        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                if (!awoken || !gameObject.activeInHierarchy) return;
                if (value) Engine.EnableComponent(this); else Engine.DisableComponent(this);
            }
        }
        public bool isActiveAndEnabled => enabledValue && Alive(this) && gameObject.activeInHierarchy;
        protected internal virtual void StandInTick(float dt) { }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Advance();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

        public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });
    }

    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = type.Name;
            return so;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public override string ToString() => text;
    }

    // ---------------------------------------------------------------- transforms

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get => parentValue; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        // Leaves the parent without moving scenes or sending activation messages (the object is being destroyed).
        internal void Detach() { parentValue?.children.Remove(this); parentValue = null; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || p == parentValue) return;
            bool wasActive = gameObject.activeInHierarchy;
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            Scene.Data scene = root.gameObject.sceneData;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = p;
            if (p != null)
            {
                p.children.Add(this);
                gameObject.MoveToScene(null);
                gameObject.isPrefab = p.gameObject.isPrefab;
            }
            else if (!gameObject.isPrefab) gameObject.MoveToScene(scene ?? SceneManager.activeData);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = gameObject.activeInHierarchy;
            if (!wasActive && isActive) Engine.Activate(gameObject);
            else if (wasActive && !isActive) Engine.Deactivate(gameObject);
        }
        static float Div(float a, float b) => b == 0f ? a : a / b;

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.FromToRotation(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = Quaternion.FromToRotation(Vector3.up, value); }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotation * Vector3.Scale(p, localScale) + localPosition;
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentValue == null ? p : parentValue.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
        }

        public void Rotate(Vector3 euler, Space space = Space.Self)
        {
            Quaternion q = Quaternion.Euler(euler);
            if (space == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space space = Space.Self) => Rotate(new Vector3(x, y, z), space);
        public void Rotate(Vector3 axis, float angle, Space space = Space.Self)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            if (space == Space.Self) localRotation = localRotation * q; else rotation = q * rotation;
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public void SetSiblingIndex(int index)
        {
            if (parentValue == null) return;
            parentValue.children.Remove(this);
            parentValue.children.Insert(Mathf.Clamp(index, 0, parentValue.children.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// Anchors, pivot and the parent's size play no part here, so anchoredPosition is simply
        /// localPosition's x and y; in Unity it is measured from the anchor reference point, and
        /// the two agree only when that point coincides with the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
    }

    // ---------------------------------------------------------------- coroutines

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }
        public event Action<AsyncOperation> completed;
        protected internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waiting;
        float waitUntil;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Ready()
        {
            if (done) return false;
            switch (waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= waitUntil;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        internal void Advance()
        {
            waiting = null;
            while (!done)
            {
                if (!Object.Alive(owner) || !owner.gameObject.activeInHierarchy) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { done = true; Debug.LogException(e); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { done = true; return; }
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case CustomYieldInstruction cy: if (!cy.keepWaiting) continue; waiting = cy; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    case WaitForSeconds w: waiting = w; waitUntil = Time.time + w.seconds; return;
                    case Coroutine c: if (c.done) continue; waiting = c; return;
                    case AsyncOperation op: if (op.isDone) continue; waiting = op; return;
                    default: waiting = null; return;
                }
            }
        }
    }

    // ---------------------------------------------------------------- messages by reflection

    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (cache.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && (argCount < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == argCount));
                if (m != null) break;
            }
            return cache[key] = m;
        }
        internal static bool Send(MonoBehaviour b, string name, object arg = null, bool anyArity = false)
        {
            MethodInfo m = Find(b.GetType(), name, anyArity ? -1 : (arg == null ? 0 : 1));
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
            try { object r = m.Invoke(b, args); if (r is IEnumerator e && b.gameObject.activeInHierarchy) b.StartCoroutine(e); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }
    }

    // ---------------------------------------------------------------- the engine loop

    static class Engine
    {
        internal static readonly List<Component> all = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(float, Object)> delayedDestroys = new List<(float, Object)>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static int suspendAwake, buildingPrefab;

        internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

        internal static IEnumerable<GameObject> LiveObjects() =>
            all.OfType<Transform>().Where(t => Object.Alive(t) && !t.gameObject.isPrefab).Select(t => t.gameObject).ToList();
        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (type == typeof(GameObject)) return LiveObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToList();
            return all.Where(c => Object.Alive(c) && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).Cast<Object>().ToList();
        }
        internal static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

        static IEnumerable<Behaviour> Live() => all.OfType<Behaviour>().Where(b => Object.Alive(b) && b.awoken && b.enabled && b.gameObject.activeInHierarchy).ToList();

        internal static void AwakeComponent(Component c)
        {
            if (!(c is Behaviour b) || b.awoken) return;
            b.awoken = true;
            if (b is MonoBehaviour m) Messages.Send(m, "Awake");
            if (Object.Alive(b) && b.enabled && b.gameObject.activeInHierarchy) EnableComponent(b);
        }
        internal static void EnableComponent(Behaviour b)
        {
            if (b.enableCalled) return;
            b.enableCalled = true;
            if (b is MonoBehaviour m) Messages.Send(m, "OnEnable");
        }
        internal static void DisableComponent(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            if (b is MonoBehaviour m) Messages.Send(m, "OnDisable");
        }
        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!Object.Alive(c) || !go.activeInHierarchy) continue;
                if (c is Behaviour b && !b.awoken) AwakeComponent(b);
                else if (c is Behaviour e && e.enabled) EnableComponent(e);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Activate(child.gameObject);
        }
        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) Deactivate(child.gameObject);
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToArray()) DisableComponent(b);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray().Reverse()) DestroyComponent(c, true);
                go.transform.Detach();
                go.MoveToScene(null);
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform takes its whole GameObject with it here; Unity refuses,
                // logs an error and destroys nothing.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                DestroyComponent(c, false);
            }
            else obj.destroyed = true;
        }
        static void DestroyComponent(Component c, bool withObject)
        {
            if (c is Behaviour b)
            {
                if (c.gameObject.activeInHierarchy || withObject) DisableComponent(b);
                if (b.awoken && b is MonoBehaviour m) Messages.Send(m, "OnDestroy");
            }
            c.destroyed = true;
            all.Remove(c);
            if (!withObject) c.gameObject.components.Remove(c);
        }

        internal static void Frame()
        {
            float step = 1f / 60f;
            Time.unscaledDeltaTime = step;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += step;
            // Real time advances by the same simulated step as game time, so
            // WaitForSecondsRealtime follows frames rather than the wall clock as it does in
            // Unity.
            Time.realtimeSinceStartup += step;
            Time.frameCount++;
            SceneManager.ProcessPending();

            foreach (Behaviour b in Live())
                if (!b.started && b.isActiveAndEnabled) { b.started = true; if (b is MonoBehaviour m) Messages.Send(m, "Start"); }
            // FixedUpdate runs exactly once per frame on the shared 1/60 s step; Unity runs it
            // zero or more times per frame on its own fixed timestep.
            foreach (MonoBehaviour m in Live().OfType<MonoBehaviour>()) if (m.isActiveAndEnabled && m.started) Messages.Send(m, "FixedUpdate");
            foreach (MonoBehaviour m in Live().OfType<MonoBehaviour>()) if (m.isActiveAndEnabled && m.started) Messages.Send(m, "Update");
            foreach (Invocation inv in invokes.ToArray())
            {
                if (Time.time < inv.at || !invokes.Contains(inv)) continue;
                if (inv.repeat > 0f) inv.at += inv.repeat; else invokes.Remove(inv);
                if (Object.Alive(inv.owner)) Messages.Send(inv.owner, inv.method); else invokes.Remove(inv);
            }
            RunCoroutines();
            foreach (Behaviour b in Live()) if (b.isActiveAndEnabled) b.StandInTick(Time.deltaTime);
            PhysicsStandIn.Step(Time.deltaTime);
            foreach (MonoBehaviour m in Live().OfType<MonoBehaviour>()) if (m.isActiveAndEnabled && m.started) Messages.Send(m, "LateUpdate");
            foreach (var d in delayedDestroys.ToArray()) if (Time.time >= d.Item1) { delayedDestroys.Remove(d); Object.Destroy(d.Item2); }
            while (destroyQueue.Count > 0)
            {
                Object[] q = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in q) DestroyNow(o);
            }
            Input.EndFrame();
        }

        static void RunCoroutines()
        {
            // A routine started during this frame's Start or Update that yields null is resumed
            // again in this same pass, because it is already in the list and its wait is empty;
            // Unity would resume it only after the next frame's Update.
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Ready()) c.Advance();
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Reset()
        {
            foreach (Component c in all.ToArray()) c.destroyed = true;
            all.Clear(); coroutines.Clear(); destroyQueue.Clear(); delayedDestroys.Clear(); invokes.Clear();
            suspendAwake = 0; buildingPrefab = 0;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            Resources.cache.Clear();
        }
    }

    // ---------------------------------------------------------------- Instantiate's copy

    static class Clone
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? pos, Quaternion? rot)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)CopyObject(so, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            if (original is Component comp)
                return ((GameObject)Instantiate(comp.gameObject, parent, worldPositionStays, pos, rot)).components[comp.gameObject.components.IndexOf(comp)];
            if (!(original is GameObject go)) return original;

            var map = new Dictionary<object, object>();
            Engine.suspendAwake++;
            Engine.buildingPrefab++;
            GameObject clone;
            try
            {
                clone = CopyTree(go, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            }
            finally { Engine.buildingPrefab--; }
            clone.name = go.name + "(Clone)";
            try
            {
                clone.isPrefab = false;
                MarkLive(clone);
                if (parent != null) clone.transform.SetParent(parent, false);
                else clone.MoveToScene(SceneManager.buildingScene ?? SceneManager.activeData);
                if (pos.HasValue) { clone.transform.position = pos.Value; clone.transform.rotation = rot.Value; }
                else if (parent != null && worldPositionStays) clone.transform.position = go.transform.position;
            }
            finally { Engine.suspendAwake--; }
            if (Engine.suspendAwake == 0) Engine.Activate(clone);
            return clone;
        }
        static void MarkLive(GameObject g) { g.isPrefab = false; foreach (Transform c in g.transform.children) MarkLive(c.gameObject); }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            if (!src.activeSelf) dst.SetActive(false);
            map[src] = dst;
            Transform st = src.transform;
            if (st is RectTransform && !(dst.transform is RectTransform))
            {
                Engine.all.Remove(dst.transform); dst.components.Clear();
                dst.components.Add(Engine_NewComponent(dst, typeof(RectTransform)));
            }
            Transform dt = dst.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
            if (st is RectTransform sr && dt is RectTransform dr)
            { dr.anchorMin = sr.anchorMin; dr.anchorMax = sr.anchorMax; dr.pivot = sr.pivot; dr.sizeDelta = sr.sizeDelta; }
            foreach (Component c in src.components.Skip(1))
            {
                if (!Object.Alive(c)) continue;
                Component n = dst.AddInternal(c.GetType());
                map[c] = n;
            }
            foreach (Transform child in st.children)
            {
                GameObject cc = CopyTree(child.gameObject, map);
                cc.transform.SetParent(dt, false);
            }
            return dst;
        }
        static Component Engine_NewComponent(GameObject go, Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.owner = go;
            Engine.all.Add(c);
            return c;
        }

        static IEnumerable<FieldInfo> Fields(Type type, Type stop)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized || f.IsInitOnly && f.DeclaringType.Assembly != typeof(Object).Assembly) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return f.DeclaringType.Assembly == typeof(Object).Assembly;
            if (f.DeclaringType.Assembly == typeof(Object).Assembly) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.Name.Contains("k__BackingField") && false;
        }
        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            Type stop = src is Component ? typeof(Component) : typeof(object);
            foreach (FieldInfo f in Fields(src.GetType(), stop))
                if (Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }
        static object CopyObject(object src, Dictionary<object, object> map)
        {
            object dst = FormatterServicesShim.New(src.GetType());
            map[src] = dst;
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(dst, CopyValue(f.GetValue(src), map));
            return dst;
        }
        internal static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out object mapped)) return mapped;
            Type t = v.GetType();
            if (v is Object || v is string || t.IsPrimitive || t.IsEnum || t.IsValueType && !t.IsGenericType) return v;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    object target = part.Target == null ? null : CopyValue(part.Target, map);
                    Delegate nd = target == part.Target ? part : Delegate.CreateDelegate(part.GetType(), target, part.Method);
                    result = Delegate.Combine(result, nd);
                }
                return result;
            }
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && t.IsGenericType)
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (object o in list) nl.Add(CopyValue(o, map));
                return nl;
            }
            if (t.IsSerializable || t.IsDefined(typeof(CompilerGeneratedAttribute), false) || t.Assembly == typeof(Object).Assembly)
                return CopyObject(v, map);
            // A public or [SerializeField] field that holds an instance of a class without
            // [Serializable] is shared by the original and the clone; Unity does not serialize
            // such a field, so a clone keeps what its own constructor gave it.
            return v;
        }
    }

    static class FormatterServicesShim
    {
        internal static object New(Type t) => System.Runtime.Serialization.FormatterServices.GetUninitializedObject(t);
    }

    // ---------------------------------------------------------------- time, debug, application, screen

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedTime => time;
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => StandIn.Write(LogType.Log, message);
        public static void LogWarning(object message) => StandIn.Write(LogType.Warning, message);
        public static void LogError(object message) => StandIn.Write(LogType.Error, message);
        public static void LogException(Exception e) => StandIn.Write(LogType.Exception, e);
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Icelandic = 19, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18 }

    public static class Application
    {
        public static bool isPlaying => true;
        /// <summary>
        /// The value is always Android, whatever the host runs on; Unity reports the actual player
        /// or editor platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string identifier { get; set; } = "com.standin.partygame";
        public static string productName { get; set; } = "Party Game";
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>
        /// The value is only stored; frames always advance by 1/60 s, whereas Unity paces its
        /// frames by this setting.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "standin-data");
        public static event Action quitting;
        public static void Quit()
        {
            // The call only records the request and raises quitting once, and the process keeps
            // running; Unity would shut the player down.
            if (StandIn.QuitRequested) return;
            StandIn.QuitRequested = true;
            quitting?.Invoke();
            StandIn.Write(LogType.Log, "[Application] Quit");
        }
        /// <summary>
        /// The URL is only logged, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => StandIn.Write(LogType.Log, "[Application] OpenURL " + url);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 320f;
    }

    // ---------------------------------------------------------------- input

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1, Mouse2, BackQuote = 96, Menu = 319
    }

    public static class Input
    {
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static Vector3 mouse;
        static List<Touch> touchList = new List<Touch>();

        public static Vector3 mousePosition => mouse;
        public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool touchSupported => true;
        public static bool GetMouseButton(int b) => held[b];
        public static bool GetMouseButtonDown(int b) => down[b];
        public static bool GetMouseButtonUp(int b) => up[b];
        public static Touch[] touches => touchList.ToArray();
        public static int touchCount => touchList.Count;
        public static Touch GetTouch(int i) => touchList[i];
        public static bool GetKeyDown(KeyCode k) => keysDown.Contains(k);

        internal static void SetPointer(Vector2 p) { mouse = new Vector3(p.x, p.y, 0f); RefreshTouch(TouchPhase.Moved); }
        internal static void Press(Vector2 p)
        {
            mouse = new Vector3(p.x, p.y, 0f);
            held[0] = true; down[0] = true;
            touchList = new List<Touch> { new Touch { fingerId = 0, position = p, rawPosition = p, phase = TouchPhase.Began, tapCount = 1 } };
        }
        internal static void Release()
        {
            if (!held[0]) return;
            held[0] = false; up[0] = true;
            RefreshTouch(TouchPhase.Ended);
        }
        internal static void SetTouches(IEnumerable<Touch> t) => touchList = t.ToList();
        internal static void Key(KeyCode k) => keysDown.Add(k);
        static void RefreshTouch(TouchPhase phase)
        {
            if (touchList.Count == 0) return;
            Touch t = touchList[0];
            Vector2 p = mouse;
            t.deltaPosition = p - t.position; t.position = p;
            t.phase = touchList[0].phase == TouchPhase.Began && phase == TouchPhase.Moved ? TouchPhase.Began : phase;
            touchList[0] = t;
        }
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) { down[i] = false; up[i] = false; }
            keysDown.Clear();
            touchList = touchList.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => { t.phase = TouchPhase.Stationary; t.deltaPosition = Vector2.zero; return t; }).ToList();
        }
        internal static void Reset()
        {
            for (int i = 0; i < 3; i++) held[i] = down[i] = up[i] = false;
            keysDown.Clear(); touchList.Clear();
            mouse = Vector3.zero; acceleration = new Vector3(0f, 0f, -1f);
        }
    }

    // ---------------------------------------------------------------- PlayerPrefs

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                }
                return values;
            }
        }
        /// <summary>
        /// Each Set writes the whole file to disk at once; Unity keeps changes in memory until Save
        /// is called or the application quits.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void SetInt(string key, int value) => Set(key, (long)value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && (v is long || v is double) ? Convert.ToInt32(v) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
        internal static void Reload() => values = null;
    }

    // ---------------------------------------------------------------- Resources

    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".txt", ".csv", ".tsv", ".json", ".bytes", ".xml", ".html", ".yaml" };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            if (StandIn.prefabs.ContainsKey(path) && (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
            {
                if (!cache.TryGetValue("prefab:" + path, out Object prefab) || !Object.Alive(prefab))
                {
                    Engine.buildingPrefab++;
                    Engine.suspendAwake++;
                    try { prefab = StandIn.prefabs[path](); }
                    finally { Engine.buildingPrefab--; Engine.suspendAwake--; }
                    cache["prefab:" + path] = prefab;
                }
                return type == typeof(GameObject) || type == typeof(Object) ? prefab : ((GameObject)prefab).GetComponent(type);
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return null;
            string file = FindFile(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null) return null;
                if (cache.TryGetValue(file, out Object so)) return so;
                so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = Path.GetFileName(path);
                return cache[file] = so;
            }
            // Each call builds a new TextAsset, so two loads of one path give different objects;
            // Unity hands back the same loaded asset.
            if (type == typeof(TextAsset) || type == typeof(Object))
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            if (type.IsAbstract || type.GetConstructor(Type.EmptyTypes) == null) return null;
            // A new empty object named after the path is returned whether or not any file exists;
            // Unity returns null when nothing is found at the path.
            var placeholder = (Object)Activator.CreateInstance(type);
            placeholder.name = Path.GetFileName(path);
            return placeholder;
        }
        static string FindFile(string path)
        {
            string basePath = Path.Combine(StandIn.ResourcesPath, path);
            foreach (string ext in textExtensions) if (File.Exists(basePath + ext)) return basePath + ext;
            return File.Exists(basePath) ? basePath : null;
        }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            var r = new ResourceRequest { asset = Load(path, type) };
            // The load finishes inside this call, so isDone is already true and completed has
            // fired before a caller can subscribe; Unity finishes the request on a later frame.
            r.Complete();
            return r;
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    // ---------------------------------------------------------------- JsonUtility (Unity's rules over Newtonsoft.Json)

    public static class JsonUtility
    {
        class UnityContract : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                            && !typeof(Object).IsAssignableFrom(f.FieldType))
                            list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                JsonProperty p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract) c.DefaultCreator = () => FormatterServicesShim.New(objectType);
                return c;
            }
        }
        /// <summary>
        /// Every serialization error is marked handled, so malformed JSON gives a partial or empty
        /// result; Unity's JsonUtility throws an ArgumentException on a parse error.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContract(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (s, e) => { e.ErrorContext.Handled = true; }
        };
        public static string ToJson(object obj, bool prettyPrint = false) =>
            obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, settings);
        }
        public static void FromJsonOverwrite(string json, object target) => JsonConvert.PopulateObject(json, target, settings);
    }

    // ---------------------------------------------------------------- attributes

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
    public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type t) { m_Type0 = t; }
    }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal class Data { public string name; public int handle; public bool loaded; public readonly List<GameObject> roots = new List<GameObject>(), built = new List<GameObject>(); }
        internal readonly Data data;
        internal Scene(Data d) { data = d; }
        public string name => data?.name;
        public int handle => data?.handle ?? 0;
        public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : data.roots.Where(g => Object.Alive(g)).ToArray();
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal static readonly List<Scene.Data> loaded = new List<Scene.Data>();
        internal static Scene.Data activeData, buildingScene, dontDestroy;
        static readonly List<(string, LoadSceneMode, AsyncOperation)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static int nextHandle;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static Scene.Data DontDestroyScene => dontDestroy ?? (dontDestroy = new Scene.Data { name = "DontDestroyOnLoad", handle = --nextHandle, loaded = true });

        public static int sceneCount => loaded.Count;
        public static Scene GetActiveScene() => new Scene(activeData);
        public static Scene GetSceneAt(int index) => new Scene(loaded[index]);
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !loaded.Contains(scene.data)) return false;
            Scene old = GetActiveScene();
            activeData = scene.data;
            if (old.data != scene.data) activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
        public static void LoadScene(string name, LoadSceneMode mode) => pending.Add((name, mode, new AsyncOperation()));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            // The scene is torn down inside this call and the operation comes back already done,
            // even for the last loaded scene; Unity finishes unloading on later frames and refuses
            // to unload the last loaded scene.
            Unload(scene.data);
            op.Complete();
            return op;
        }

        static void Unload(Scene.Data data)
        {
            if (data == null || !loaded.Contains(data)) return;
            foreach (GameObject g in data.roots.ToArray()) Object.DestroyImmediate(g);
            loaded.Remove(data);
            data.loaded = false;
            if (activeData == data) activeData = loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (name, mode, op) = pending[0];
                pending.RemoveAt(0);
                Load(name, mode);
                op.Complete();
            }
        }

        internal static Scene Load(string name, LoadSceneMode mode)
        {
            if (!StandIn.scenes.TryGetValue(name, out Action builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return default;
            }
            Scene old = GetActiveScene();
            if (mode == LoadSceneMode.Single)
                foreach (Scene.Data d in loaded.ToArray()) Unload(d);
            var data = new Scene.Data { name = name, handle = ++nextHandle, loaded = true };
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || activeData == null) activeData = data;
            buildingScene = data;
            Engine_Build(builder);
            buildingScene = null;
            foreach (GameObject root in data.built.Where(g => Object.Alive(g) && g.transform.parent == null).ToArray()) StandIn.ActivateTree(root);
            data.built.Clear();
            var scene = new Scene(data);
            if (activeData == data && old.data != data) activeSceneChanged?.Invoke(old, scene);
            sceneLoaded?.Invoke(scene, mode);
            StandIn.Write(LogType.Log, "[SceneManager] loaded scene " + name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
            return scene;
        }
        static void Engine_Build(Action builder) => StandIn.Build(builder);

        internal static void Reset()
        {
            loaded.Clear(); pending.Clear();
            activeData = buildingScene = dontDestroy = null;
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}
