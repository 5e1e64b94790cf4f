// Stand-in for Unity: the host's side of the engine. It keeps the loaded scene, runs the frames
// (starts, fixed steps with physics, updates, coroutines, animators, destroys) and loads scenes
// from the builders that the start registers. Instantiate clones the way Unity's serializer does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly List<MonoBehaviour> s_pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float due)> s_destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        static string s_pendingScene;
        static float s_fixedAccumulator;

        internal static bool Loading;
        internal static int FrameCount;
        internal static float RealTime;

        /// <summary>Set by Application.Quit; the start's loop ends on it.</summary>
        public static bool QuitRequested { get; set; }
        public static string ActiveScene { get; private set; }

        /// <summary>PlayerPrefs and logs live here; tests point it at a temporary folder.</summary>
        public static string PersistentDataPath { get; set; } =
            Environment.GetEnvironmentVariable("GAME_DATA_PATH") ??
            System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game");

        #region Scenes

        public static void RegisterScene(string name, Action build) => s_scenes[name] = build;

        internal static void RequestLoad(string name) => s_pendingScene = name;

        /// <summary>Destroys the loaded scene, builds the named one, then wakes it (every Awake before any Start).</summary>
        public static void LoadScene(string name)
        {
            if (!s_scenes.TryGetValue(name, out var build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var go in s_objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(go);
            s_objects.Clear();
            s_pendingStart.Clear();
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            Physics2D.Reset();
            ActiveScene = name;

            Loading = true;
            try { build(); }
            finally { Loading = false; }

            Wake(s_objects.ToList());
        }

        /// <summary>Awake and OnEnable for the scripts of the active objects among these.</summary>
        static void Wake(List<GameObject> objects)
        {
            foreach (var go in objects)
            {
                if (go._destroyed || !go.activeInHierarchy) continue;
                foreach (var b in go._components.OfType<MonoBehaviour>().ToList()) Activate(b);
            }
        }

        internal static IEnumerable<GameObject> ActiveObjects() =>
            s_objects.Where(g => !g._destroyed && g.activeInHierarchy).ToList();

        /// <summary>An object that takes no part in the scene until it is instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            var go = new GameObject(name);
            SetInScene(go, false);
            return go;
        }

        internal static void SetInScene(GameObject root, bool inScene)
        {
            foreach (var go in Subtree(root))
            {
                if (go._inScene == inScene) continue;
                go._inScene = inScene;
                if (inScene) s_objects.Add(go);
                else s_objects.Remove(go);
            }
        }

        static List<GameObject> Subtree(GameObject root) =>
            root.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject).ToList();

        #endregion

        #region Frames

        /// <summary>Runs the game for about that many seconds, a frame every 1/60 s.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>One frame: starts, fixed steps, updates, coroutines, animators, destroys, then a requested scene load.</summary>
        public static void Frame()
        {
            float scaled = FrameTime * Time.timeScale;
            RealTime += FrameTime;
            Time.s_time += scaled;
            Time.s_deltaTime = scaled;
            RunStarts();

            s_fixedAccumulator += scaled;
            while (s_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                Time.s_inFixedStep = true;
                foreach (var b in RunningBehaviours()) Send(b, "FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.s_inFixedStep = false;
                RunStarts();
            }

            // Only FixedUpdate and Update are sent as per-frame messages. LateUpdate is never
            // called in this stub, unlike Unity, which calls it on every enabled script after all
            // Updates each frame.
            foreach (var b in RunningBehaviours()) Send(b, "Update");
            RunCoroutines();
            foreach (var a in ActiveObjects().SelectMany(g => g._components.OfType<Animator>()).Where(a => a.enabled).ToList())
                a.Tick(scaled);
            RunDestroys();
            FrameCount++;

            if (s_pendingScene != null)
            {
                string name = s_pendingScene;
                s_pendingScene = null;
                LoadScene(name);
            }
        }

        static List<MonoBehaviour> RunningBehaviours() =>
            ActiveObjects().SelectMany(g => g._components.OfType<MonoBehaviour>())
                .Where(b => b._started && b.enabled).ToList();

        static void RunStarts()
        {
            while (s_pendingStart.Count > 0)
            {
                var batch = s_pendingStart.ToList();
                s_pendingStart.Clear();
                var deferred = new List<MonoBehaviour>();
                foreach (var b in batch)
                {
                    if (b._destroyed || b._started) continue;
                    if (!b.gameObject._inScene || !b.isActiveAndEnabled) { deferred.Add(b); continue; }
                    b._started = true;
                    Send(b, "Start");
                }
                bool queuedMore = s_pendingStart.Count > 0;
                s_pendingStart.AddRange(deferred);
                if (!queuedMore) return;
            }
        }

        #endregion

        #region Lifecycle

        static void Activate(MonoBehaviour b)
        {
            if (!b._awoken)
            {
                b._awoken = true;
                Send(b, "Awake");
            }
            if (b.enabled && !b._destroyed && b.gameObject.activeInHierarchy)
            {
                Send(b, "OnEnable");
                if (!b._started) s_pendingStart.Add(b);
            }
        }

        static void Deactivate(MonoBehaviour b)
        {
            if (b._awoken && b.enabled) Send(b, "OnDisable");
            b.StopAllCoroutines();
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour b && !Loading && c.gameObject._inScene && c.gameObject.activeInHierarchy) Activate(b);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || Loading || !b._awoken || !b.gameObject._inScene || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(b);
            else Send(b, "OnDisable");
        }

        internal static void ChangeActivation(GameObject root, Action change)
        {
            var subtree = Subtree(root);
            var before = subtree.Select(g => g.activeInHierarchy).ToArray();
            change();
            if (Loading) return;
            for (int i = 0; i < subtree.Count; i++)
            {
                var go = subtree[i];
                if (!go._inScene || go._destroyed) continue;
                bool now = go.activeInHierarchy;
                if (now == before[i]) continue;
                foreach (var b in go._components.OfType<MonoBehaviour>().ToList())
                {
                    if (now) Activate(b);
                    else Deactivate(b);
                }
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            s_destroyQueue.Add((obj, Time.time + Math.Max(0f, delay)));
        }

        static void RunDestroys()
        {
            while (true)
            {
                var due = s_destroyQueue.Where(d => d.due <= Time.time + 1e-6f).ToList();
                if (due.Count == 0) return;
                s_destroyQueue.RemoveAll(d => d.due <= Time.time + 1e-6f);
                foreach (var (obj, _) in due) DestroyNow(obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            // In this stub, destroying a Transform falls through to the code below and destroys
            // its whole GameObject, unlike Unity, which refuses to destroy a Transform and logs an
            // error.
            if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour b && c.gameObject._inScene)
                {
                    if (c.gameObject.activeInHierarchy) Deactivate(b);
                    if (b._awoken) Send(b, "OnDestroy");
                }
                c.gameObject._components.Remove(c);
                c._destroyed = true;
                return;
            }
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            if (go._destroyed) return;
            var subtree = Subtree(go);
            foreach (var g in subtree)
            {
                if (!g._inScene) continue;
                bool active = g.activeInHierarchy;
                foreach (var b in g._components.OfType<MonoBehaviour>().ToList())
                {
                    if (active) Deactivate(b);
                    if (b._awoken) Send(b, "OnDestroy");
                }
            }
            go.transform._parent?._children.Remove(go.transform);
            go.transform._parent = null;
            foreach (var g in subtree)
            {
                g._destroyed = true;
                foreach (var comp in g._components) comp._destroyed = true;
                s_objects.Remove(g);
            }
        }

        #endregion

        #region Messages

        static MethodInfo FindMessage(Type type, string message)
        {
            if (s_messages.TryGetValue((type, message), out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == message);
            s_messages[(type, message)] = found;
            return found;
        }

        internal static void Send(Component target, string message, object arg = null)
        {
            var m = FindMessage(target.GetType(), message);
            if (m == null || target._destroyed) return;
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        /// <summary>Calls the method on every script of the object, as an animation event or a trigger does.</summary>
        internal static void SendMessage(GameObject go, string method, object arg = null)
        {
            foreach (var b in go._components.OfType<MonoBehaviour>().ToList()) Send(b, method, arg);
        }

        #endregion

        #region Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { Owner = owner, Routine = routine };
            owner._coroutines.Add(co);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try { more = co.Routine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.Stopped) return;
            if (!more)
            {
                co.Done = true;
                co.Owner._coroutines.Remove(co);
                return;
            }
            co.Waiting = co.Routine.Current;
            co.YieldFrame = FrameCount;
            if (co.Waiting is WaitForSeconds w) co.WakeTime = Time.time + w.Seconds;
        }

        static void RunCoroutines()
        {
            s_coroutines.RemoveAll(c => c.Done || c.Stopped);
            foreach (var co in s_coroutines.ToList())
            {
                if (co.Done || co.Stopped || co.YieldFrame >= FrameCount) continue;
                if (co.Owner._destroyed || !co.Owner.gameObject.activeInHierarchy)
                {
                    co.Stopped = true;
                    continue;
                }
                bool ready = co.Waiting switch
                {
                    WaitForSeconds _ => Time.time >= co.WakeTime - 1e-5f,
                    CustomYieldInstruction c => !c.keepWaiting,
                    Coroutine other => other.Done || other.Stopped,
                    _ => true
                };
                if (ready) Advance(co);
            }
        }

        #endregion

        #region Instantiate

        internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(source.transform, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
            clone.name = source.name + "(Clone)";

            if (parent != null)
            {
                clone.transform._parent = parent;
                parent._children.Add(clone.transform);
            }
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            else if (parent == null && source.transform.parent != null)
            {
                clone.transform.position = source.transform.position;
                clone.transform.rotation = source.transform.rotation;
            }

            SetInScene(clone, parent == null || parent.gameObject._inScene);
            if (!Loading && clone._inScene) Wake(Subtree(clone));
            return original is GameObject ? (T)(Object)clone : (T)map[original];
        }

        static GameObject CloneTree(Transform source, Dictionary<Object, Object> map)
        {
            var src = source.gameObject;
            var go = new GameObject(src.name, source.GetType(), false)
            {
                tag = src.tag,
                layer = src.layer,
                _activeSelf = src._activeSelf
            };
            map[src] = go;
            map[source] = go.transform;
            foreach (var comp in src._components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(comp.GetType(), true);
                copy._gameObject = go;
                go._components.Add(copy);
                map[comp] = copy;
            }
            foreach (var child in source._children)
            {
                var c = CloneTree(child, map);
                c.transform._parent = go.transform;
                go.transform._children.Add(c.transform);
            }
            return go;
        }

        static readonly object Skip = new object();

        static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) &&
            (f.IsPublic || f.IsDefined(typeof(SerializeField)));

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (IsSerialized(f)) yield return f;
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(source.GetType()))
            {
                var value = DeepCopy(f.GetValue(source), map, depth);
                if (!ReferenceEquals(value, Skip)) f.SetValue(target, value);
            }
        }

        static object DeepCopy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (depth > 10) return Skip;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(DeepCopy(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)value) list.Add(DeepCopy(item, map, depth + 1));
                return list;
            }
            if (t.IsValueType)
            {
                object boxed = value;
                CopyFields(value, boxed, map, depth + 1);
                return boxed;
            }
            bool serializable = t.IsSerializable && !(t.Namespace ?? "").StartsWith("System") && t.GetConstructor(
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
            if (!serializable) return Skip;
            var instance = Activator.CreateInstance(t, true);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }

        #endregion
    }
}
