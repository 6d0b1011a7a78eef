// Stand-in for the Unity engine (UnityEngine): objects, components, transforms and the frame loop
// that the start drives. Plain and headless: it keeps state and runs the scripts, nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        internal readonly int _id = ++_nextId;
        internal bool _destroyed;
        internal string _name;

        public string name
        {
            get { return this is Component c ? c.gameObject._name : _name; }
            set { if (this is Component c) c.gameObject._name = value; else _name = value; }
        }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        /// <summary>
        /// This stub gives just the name, unlike Unity, whose ToString also appends the object's
        /// type in brackets after the name.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, false, Vector3.zero);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, false, Vector3.zero);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, position, rotation, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = Engine.Clone(original, parent, true, position);
            ((clone as GameObject)?.transform ?? (clone as Component).transform).rotation = rotation;
            return clone;
        }

        /// <summary>Destroyed at the end of the frame in which the delay (scaled time) is over.</summary>
        public static void Destroy(Object obj, float t = 0) => Engine.Destroy(obj, t);
        public static void DontDestroyOnLoad(Object obj) => Engine.KeepOnLoad((obj as Component)?.gameObject ?? (GameObject)obj);
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// Only components are searched in this stub, so FindObjectsOfType&lt;GameObject&gt;()
        /// gives an empty array here, unlike Unity, which returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Components.Where(c => c && c.gameObject.activeInHierarchy).OfType<T>().ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _keep;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object") : this(name, true) { }

        internal GameObject(string name, bool withTransform)
        {
            _name = name;
            Engine.Objects.Add(this);
            if (withTransform) Engine.Attach(this, new Transform());
        }

        public Transform transform => (Transform)_components[0];
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var was = activeInHierarchy;
            _activeSelf = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type) => Engine.Attach(this, (Component)Activator.CreateInstance(type, true), true);
        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go._components.OfType<T>());
            foreach (var child in go.transform._children.ToList()) Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws; the stub
        /// keeps no list of defined tags and just compares strings.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            Engine.Objects.FirstOrDefault(o => o && o.tag == tag && o.activeInHierarchy);
    }

    public class Component : Object
    {
        internal GameObject _gameObject;
        internal bool _awake;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string t) => _gameObject.CompareTag(t);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool _enabled = true;
        internal bool _enabledState;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_awake && gameObject.activeInHierarchy) Engine.SetEnabledState(this, value);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        /// <summary>Calls the named method of this behaviour after the delay, in scaled time.</summary>
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal bool EndOfFrame;
        internal int Frame;
    }

    public sealed class WaitForEndOfFrame { }

    public class Transform : Component
    {
        [SerializeField] internal Vector3 _localPosition;
        [SerializeField] internal Vector3 _localScale = Vector3.one;
        [SerializeField] internal Quaternion _rotation = Quaternion.identity;
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Transform parent { get => _parent; set => SetParent(value); }
        public Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }
        /// <summary>
        /// In this stub the rotation is stored as given and is never combined with a parent's
        /// rotation, unlike Unity, where Transform.rotation is the world rotation composed through
        /// the hierarchy.
        /// </summary>
        public Quaternion rotation { get => _rotation; set => _rotation = value; }
        public Vector3 eulerAngles { get => _rotation.eulerAngles; set => _rotation.eulerAngles = value; }
        public Vector3 lossyScale => _parent ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale;

        /// <summary>The parent's position plus the parent's scale times the local position.</summary>
        public Vector3 position
        {
            // The parent's rotation is ignored in this stub: the world position is only the
            // parent's position plus the local position scaled by the parent's lossy scale, unlike
            // Unity, where the parent's rotation also turns the local offset.
            get => _parent ? _parent.position + Vector3.Scale(_parent.lossyScale, _localPosition) : _localPosition;
            set
            {
                if (!_parent) { _localPosition = value; return; }
                Vector3 d = value - _parent.position, s = _parent.lossyScale;
                _localPosition = new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
            }
        }

        public void Translate(Vector3 translation) => position += translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(float x, float y, float z) => eulerAngles += new Vector3(x, y, z);

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            var was = gameObject.activeInHierarchy;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            // Only the world position is kept when reparenting in this stub, unlike Unity, which
            // also adjusts local rotation and scale so that the world rotation and scale stay the
            // same.
            if (worldPositionStays) position = world;
            Engine.ActiveChanged(gameObject, was);
        }
    }

    /// <summary>
    /// The host's side of the engine: one Step a frame, scene unloading, and the lists of live
    /// objects that the messages, Find calls and trigger contacts go through.
    /// </summary>
    public static class Engine
    {
        public const float FrameTime = 1f / 60;
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, MethodInfo method, float due)> Invokes = new List<(MonoBehaviour, MethodInfo, float)>();
        private static readonly List<(Object obj, float due)> Destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<long> _contacts = new HashSet<long>();
        private static float _fixedTime;

        public static int FrameCount { get; private set; }

        /// <summary>Runs one frame of 1/60 s unscaled time, in Unity's order of messages.</summary>
        public static void Step()
        {
            FrameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            var delta = FrameTime * Time.timeScale;
            RunStarts();
            _fixedTime += delta;
            while (_fixedTime >= Time.fixedDeltaTime - 1e-6f)
            {
                _fixedTime -= Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Broadcast("FixedUpdate");
                Physics();
            }
            Time.deltaTime = delta;
            Time.time += delta;
            Broadcast("Update");
            ResumeCoroutines(false);
            foreach (var invoke in Invokes.Where(i => i.due <= Time.time + 1e-5f).ToList())
            {
                Invokes.Remove(invoke);
                Call(invoke.owner, invoke.method);
            }
            Broadcast("LateUpdate");
            ResumeCoroutines(true);
            foreach (var destroy in Destroys.Where(d => d.due <= Time.time + 1e-5f).ToList())
            {
                Destroys.Remove(destroy);
                DestroyNow(destroy.obj);
            }
        }

        /// <summary>Destroys every object but those kept with DontDestroyOnLoad (a scene reload).</summary>
        public static void UnloadScene()
        {
            foreach (var go in Objects.Where(o => o && !o._keep && !o.transform._parent).ToList()) DestroyNow(go);
            Destroys.Clear();
            _contacts.Clear();
        }

        /// <summary>Destroys everything, forgets the loaded assets and starts the clocks anew.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.Where(o => o && !o.transform._parent).ToList()) DestroyNow(go);
            Objects.Clear(); Components.Clear(); Coroutines.Clear(); Invokes.Clear(); Destroys.Clear(); _contacts.Clear();
            Resources.Clear();
            Time.time = Time.unscaledTime = _fixedTime = 0;
            Time.timeScale = 1;
            FrameCount = 0;
        }

        internal static void KeepOnLoad(GameObject go) => go._keep = true;

        internal static Component Attach(GameObject go, Component c, bool wake = false)
        {
            c._gameObject = go;
            go._components.Add(c);
            Components.Add(c);
            if (wake && go.activeInHierarchy) Wake(c);
            return c;
        }

        private static void Wake(Component c)
        {
            if (!c._awake) { c._awake = true; Call(c, "Awake"); }
            if (c is Behaviour b && b._enabled && !b._enabledState && c.gameObject.activeInHierarchy) SetEnabledState(b, true);
        }

        internal static void SetEnabledState(Behaviour b, bool state)
        {
            b._enabledState = state;
            Call(b, state ? "OnEnable" : "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            var now = go.activeInHierarchy;
            if (!was && now) Activate(go);
            if (was && !now) Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (var c in go._components.ToList())
                if (go.activeInHierarchy && !c._destroyed) Wake(c);
            foreach (var child in go.transform._children.ToList())
                if (go.activeInHierarchy && child.gameObject._activeSelf) Activate(child.gameObject);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (var c in go._components.ToList())
                if (c is Behaviour b && b._enabledState) SetEnabledState(b, false);
            Coroutines.RemoveAll(r => r.Owner.gameObject == go);
            Invokes.RemoveAll(i => i.owner.gameObject == go);
            foreach (var child in go.transform._children.ToList())
                if (child.gameObject._activeSelf) Deactivate(child.gameObject);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) Destroys.Add((obj, Time.time + t));
        }

        private static void DestroyNow(Object obj)
        {
            if (!obj) return;
            var go = obj as GameObject;
            if (go == null)
            {
                var c = (Component)obj;
                if (c is Behaviour b && b._enabledState) SetEnabledState(b, false);
                if (c._awake) Call(c, "OnDestroy");
                c._destroyed = true;
                c.gameObject._components.Remove(c);
                Components.Remove(c);
                Coroutines.RemoveAll(r => r.Owner == c);
                return;
            }
            if (go.activeInHierarchy) Deactivate(go);
            go.transform._parent?._children.Remove(go.transform);
            Release(go);
        }

        private static void Release(GameObject go)
        {
            foreach (var child in go.transform._children.ToList()) Release(child.gameObject);
            foreach (var c in go._components.ToList())
                if (c._awake) Call(c, "OnDestroy");
            foreach (var c in go._components) { c._destroyed = true; Components.Remove(c); }
            go._destroyed = true;
            Objects.Remove(go);
            Coroutines.RemoveAll(r => r.Owner.gameObject == go);
            Invokes.RemoveAll(i => i.owner.gameObject == go);
        }

        private static void RunStarts()
        {
            while (true)
            {
                var pending = Components.OfType<MonoBehaviour>().Where(m => !m._started && m._enabledState).ToList();
                if (pending.Count == 0) return;
                foreach (var m in pending.Where(m => !m._started && m._enabledState && !m._destroyed))
                {
                    m._started = true;
                    Call(m, "Start");
                }
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var m in Components.OfType<MonoBehaviour>().ToList())
                if (m._started && m._enabledState && !m._destroyed) Call(m, message);
        }

        // ---- coroutines and invokes ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = owner, Routine = routine };
            if (Advance(coroutine)) Coroutines.Add(coroutine);
            return coroutine;
        }

        private static bool Advance(Coroutine c)
        {
            try
            {
                if (!c.Routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            // Only WaitForEndOfFrame is told apart in this stub: any other yielded value,
            // including a nested IEnumerator or Coroutine, resumes on the next frame's Update
            // pass. Unity, by contrast, waits for a nested routine to finish.
            c.EndOfFrame = c.Routine.Current is WaitForEndOfFrame;
            c.Frame = FrameCount;
            return true;
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in Coroutines.ToList())
            {
                if (c.EndOfFrame != endOfFrame || (!endOfFrame && c.Frame >= FrameCount) || !Coroutines.Contains(c)) continue;
                if (!c.Owner || !c.Owner.gameObject.activeInHierarchy || !Advance(c)) Coroutines.Remove(c);
            }
        }

        internal static void Invoke(MonoBehaviour owner, string name, float delay)
        {
            var method = Find(owner.GetType(), name, 0);
            if (method == null) Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{name} couldn't be called.");
            else Invokes.Add((owner, method, Time.time + delay));
        }

        // ---- messages ----

        private static MethodInfo Find(Type type, string name, int args)
        {
            if (Methods.TryGetValue((type, name), out var found)) return found;
            for (var t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
            return Methods[(type, name)] = found;
        }

        private static void Call(Component target, string message, object arg = null) =>
            Call(target, Find(target.GetType(), message, arg == null ? 0 : 1), arg);

        private static void Call(Component target, MethodInfo method, object arg = null)
        {
            if (method == null) return;
            try
            {
                method.Invoke(target, arg == null ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        // ---- 2D trigger contacts ----

        private static void Physics()
        {
            // Only circle colliders take part in trigger contacts in this stub, unlike Unity,
            // which also checks the other 2D collider shapes.
            var colliders = Components.OfType<CircleCollider2D>().Where(c => c._enabled && c.gameObject.activeInHierarchy).ToList();
            var contacts = new HashSet<long>();
            var messages = new List<(CircleCollider2D, CircleCollider2D, string)>();
            for (var i = 0; i < colliders.Count; i++)
                for (var j = i + 1; j < colliders.Count; j++)
                {
                    CircleCollider2D a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || !(HasBody(a) || HasBody(b))) continue;
                    var reach = a.radius * Mathf.Abs(a.transform.lossyScale.x) + b.radius * Mathf.Abs(b.transform.lossyScale.x);
                    if (Vector2.Distance(a.transform.position, b.transform.position) >= reach) continue;
                    var key = ((long)Math.Min(a._id, b._id) << 32) | (uint)Math.Max(a._id, b._id);
                    contacts.Add(key);
                    messages.Add((a, b, _contacts.Contains(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D"));
                }
            // A contact that ends sends nothing in this stub; the set is just replaced. Unity, by
            // contrast, sends OnTriggerExit2D to both colliders when a trigger overlap ends.
            _contacts = contacts;
            foreach (var (a, b, message) in messages)
            {
                Send(a, b, message);
                Send(b, a, message);
            }
        }

        private static bool HasBody(Component c) => c.GetComponent<Rigidbody2D>() || (c.transform._parent && HasBody(c.transform._parent));

        private static void Send(Collider2D to, Collider2D other, string message)
        {
            if (!to || !to.gameObject.activeInHierarchy) return;
            foreach (var m in to.gameObject._components.OfType<MonoBehaviour>().ToList())
                if (!m._destroyed) Call(m, Find(m.GetType(), message, 1), other);
        }

        // ---- Instantiate ----

        internal static T Clone<T>(T original, Transform parent, bool world, Vector3 position) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("Only game objects and components can be instantiated.");
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy._name = source._name + "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields(pair.Key, pair.Value, map);
            copy.transform._parent = parent;
            parent?._children.Add(copy.transform);
            if (world) copy.transform.position = position;
            if (copy.activeInHierarchy) Activate(copy);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source._name, false) { tag = source.tag, _activeSelf = source._activeSelf };
            map[source] = copy;
            foreach (var c in source._components) map[c] = Attach(copy, (Component)Activator.CreateInstance(c.GetType(), true));
            foreach (var child in source.transform._children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (var t = from.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array when typeof(Object).IsAssignableFrom(array.GetType().GetElementType()):
                    var newArray = (Array)array.Clone();
                    for (var i = 0; i < array.Length; i++) newArray.SetValue(Remap(array.GetValue(i), map), i);
                    return newArray;
                case IList list when value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]):
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) newList.Add(Remap(item, map));
                    return newList;
                // Lists and arrays of plain values fall through here, so the original and the
                // clone share the same instance. In Unity, serialized lists and arrays are copied,
                // so each clone gets its own.
                default: return value;
            }
        }
    }
}
