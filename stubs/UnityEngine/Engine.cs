// Engine stand-in (not the engine): the frame loop a host drives, and the state a host sets
// (platform, screen, input, frame time, layers, scenes, the Java side, the page's handler).
// Awake runs once the scene being loaded exists, Start before the first Update, then Update,
// the coroutines, OnPostRender, OnRenderObject and OnGUI each frame; an exception in any of them
// is logged with Debug.LogError and the run goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<Component> _components = new List<Component>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Object> _toDestroy = new List<Object>();
        private static readonly List<string> _scenesToLoad = new List<string>();
        private static List<MonoBehaviour> _deferredAwake;

        /// <summary>Scene builders by scene name, as the engine's build settings would hold the scenes.</summary>
        public static Dictionary<string, Action> Scenes { get; } = new Dictionary<string, Action>();

        /// <summary>Layer names by index, as the project's tag and layer settings would hold them.</summary>
        public static List<string> Layers { get; } = new List<string>();

        /// <summary>The Java-side object that serves every AndroidJavaClass name.</summary>
        public static object JavaSide { get; set; }

        /// <summary>What Application.ExternalCall reaches: the page's function name and arguments.</summary>
        public static Action<string, object[]> ExternalCallHandler { get; set; }

        public static int FrameCount { get; private set; }

        /// <summary>A template object, as a prefab asset is: never in the scene, only instantiated.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { isPrefab = true };
        }

        /// <summary>Drops every object, scene, setting and pending call, as a new run of the engine.</summary>
        public static void Reset()
        {
            foreach (GameObject go in _gameObjects.ToList()) go.destroyed = true;
            _gameObjects.Clear();
            _components.Clear();
            _coroutines.Clear();
            _toDestroy.Clear();
            _scenesToLoad.Clear();
            Scenes.Clear();
            Layers.Clear();
            JavaSide = null;
            ExternalCallHandler = null;
            FrameCount = 0;
            Time.timeScale = 1f;
            Input.EndFrame();
        }

        internal static IEnumerable<GameObject> GameObjects { get { return _gameObjects.ToList(); } }

        internal static void Register(GameObject go) { _gameObjects.Add(go); }
        internal static void Register(Component c) { _components.Add(c); }

        internal static void Unregister(GameObject go)
        {
            _gameObjects.Remove(go);
            _components.RemoveAll(c => c.destroyed);
        }

        internal static void QueueDestroy(Object obj) { _toDestroy.Add(obj); }

        internal static void QueueScene(string name) { _scenesToLoad.Add(name); }

        /// <summary>Runs a scene builder; Awake waits until the whole scene exists.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!Scenes.TryGetValue(name, out build))
            {
                Debug.LogError(string.Format("Scene '{0}' couldn't be loaded because it is not registered", name));
                return;
            }
            _deferredAwake = new List<MonoBehaviour>();
            try
            {
                build();
            }
            finally
            {
                List<MonoBehaviour> pending = _deferredAwake;
                _deferredAwake = null;
                AwakeAll(pending);
            }
        }

        internal static void AwakeAll(IEnumerable<MonoBehaviour> behaviours)
        {
            foreach (MonoBehaviour b in behaviours.ToList())
            {
                if (_deferredAwake != null) { _deferredAwake.Add(b); continue; }
                if (b.awoken || !b.gameObject.IsLive || !b.gameObject.activeInHierarchy) continue;
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        /// <summary>Runs one frame of deltaTime seconds (before Time.timeScale).</summary>
        public static void Frame(float deltaTime)
        {
            FrameCount++;
            Time.unscaledDeltaTime = deltaTime;
            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour b in live)
            {
                if (b.started || !Runs(b)) continue;
                b.started = true;
                Call(b, "Start");
            }
            // Those made during this frame start on the next, so the started ones are listed once.
            List<MonoBehaviour> started = LiveBehaviours().Where(b => b.started).ToList();
            foreach (MonoBehaviour b in started) if (Runs(b)) Call(b, "Update");
            foreach (Coroutine c in _coroutines.ToList())
            {
                if (c.startFrame >= FrameCount) continue;
                if (!Runs(c.owner)) { _coroutines.Remove(c); continue; }
                Step(c);
            }
            foreach (MonoBehaviour b in started)
                if (Runs(b) && b.GetComponent<Camera>() != null) Call(b, "OnPostRender");
            foreach (MonoBehaviour b in started) if (Runs(b)) Call(b, "OnRenderObject");
            GUI.BeginFrame();
            foreach (MonoBehaviour b in started) if (Runs(b)) Call(b, "OnGUI");
            foreach (Object obj in _toDestroy.ToList()) Object.DestroyImmediate(obj);
            _toDestroy.Clear();
            List<string> scenes = _scenesToLoad.ToList();
            _scenesToLoad.Clear();
            foreach (string scene in scenes) LoadScene(scene);
            Input.EndFrame();
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            return _components.OfType<MonoBehaviour>().Where(b => !b.destroyed && b.awoken).ToList();
        }

        private static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.IsLive && b.gameObject.activeInHierarchy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { routine = routine, owner = owner, startFrame = FrameCount };
            if (Step(c) && !_coroutines.Contains(c)) _coroutines.Add(c);
            return c;
        }

        private static bool Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            c.startFrame = FrameCount;
            if (!more) _coroutines.Remove(c);
            return more;
        }

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        private static void Call(MonoBehaviour b, string methodName)
        {
            Dictionary<string, MethodInfo> methods;
            if (!_messages.TryGetValue(b.GetType(), out methods)) _messages[b.GetType()] = methods = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (!methods.TryGetValue(methodName, out m)) methods[methodName] = m = FindMessage(b.GetType(), methodName);
            if (m == null) return;
            object result = Invoke(b, m, null);
            if (result is IEnumerator) StartCoroutine(b, (IEnumerator)result);
        }

        private static MethodInfo FindMessage(Type type, string methodName)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
                return null;
            }
        }

        private static void LogException(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }
    }
}
