// Engine stand-in (not the engine): what the host sets (platform, screen, input, frame time) and
// what the code calls out to (log, scene loading, the page, the Java side).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        LinuxPlayer,
        IPhonePlayer,
        Android,
        WP8Player,
        WebGLPlayer,
    }

    public static class Application
    {
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory();

        /// <summary>The scene loads at the end of the frame, beside what is already there.</summary>
        public static void LoadLevelAdditive(string name) { Engine.QueueScene(name); }

        public static void ExternalCall(string functionName, params object[] args)
        {
            if (Engine.ExternalCallHandler != null) Engine.ExternalCallHandler(functionName, args);
        }
    }

    public static class Debug
    {
        /// <summary>Every line logged, with whether it is an error, for a host to read.</summary>
        public static event Action<string, bool> Logged;

        public static void Log(object message) { Write(message, false); }
        public static void LogWarning(object message) { Write("Warning: " + message, false); }
        public static void LogError(object message) { Write("Error: " + message, true); }

        private static void Write(object message, bool error)
        {
            Console.WriteLine(message);
            Logged?.Invoke(Convert.ToString(message), error);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 480;
        public static int height { get; set; } = 854;

        /// <summary>
        /// fullscreen and preferredRefreshRate are ignored here; only the two sizes are stored.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float unscaledDeltaTime { get; internal set; }
        public static float deltaTime { get { return unscaledDeltaTime * timeScale; } }
        /// <summary>
        /// Unity smooths this value over recent frames; here it is just the current deltaTime.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0,
        M = 109,
    }

    /// <summary>
    /// The host sets this frame's input; presses, releases, the wheel and the touches last one
    /// frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static float mouseScrollWheel { get; set; }
        public static HashSet<int> mouseButtonsDown { get; } = new HashSet<int>();
        public static HashSet<int> mouseButtonsUp { get; } = new HashSet<int>();
        public static HashSet<KeyCode> keysUp { get; } = new HashSet<KeyCode>();
        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetMouseButtonDown(int button) { return mouseButtonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return mouseButtonsUp.Contains(button); }
        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

        public static float GetAxis(string axisName)
        {
            // Any other axis name gives 0 here, where Unity reads the axis configured in its input
            // settings.
            return axisName == "Mouse ScrollWheel" ? mouseScrollWheel : 0f;
        }

        internal static void EndFrame()
        {
            mouseScrollWheel = 0;
            mouseButtonsDown.Clear();
            mouseButtonsUp.Clear();
            keysUp.Clear();
            touches = new Touch[0];
        }
    }

    /// <summary>
    /// A Java class or object: every class name is served by the one object the host registers in
    /// Engine.JavaSide; calls reach its member of that name by reflection.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        private readonly object _target;

        public AndroidJavaObject(object target) { _target = target; }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

        public T Call<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(methodName, args)); }

        public T CallStatic<T>(string methodName, params object[] args) { return Wrap<T>(Invoke(methodName, args)); }

        public T GetStatic<T>(string fieldName)
        {
            Type type = _target.GetType();
            PropertyInfo property = type.GetProperty(fieldName);
            if (property != null) return Wrap<T>(property.GetValue(_target));
            FieldInfo field = type.GetField(fieldName);
            if (field != null) return Wrap<T>(field.GetValue(_target));
            throw new Exception("java.lang.NoSuchFieldError: " + fieldName);
        }

        private object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            MethodInfo method = _target.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null) throw new Exception("java.lang.NoSuchMethodError: " + methodName);
            try
            {
                return method.Invoke(_target, args);
            }
            catch (TargetInvocationException e)
            {
                // Failures come out as a plain Exception with a Java-style message, where Unity
                // throws AndroidJavaException.
                throw new Exception("java.lang.Exception: " + e.InnerException.Message, e.InnerException);
            }
        }

        private static T Wrap<T>(object value)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(value == null ? null : new AndroidJavaObject(value));
            return (T)value;
        }

        /// <summary>
        /// Empty here, where Unity releases the underlying Java reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Engine.JavaSide ?? throw new Exception("java.lang.ClassNotFoundException: " + className)) { }
    }

    /// <summary>Reads file:// addresses at once; this machine reaches no other.</summary>
    public class WWW
    {
        public WWW(string url)
        {
            text = url.StartsWith("file://") ? File.ReadAllText(url.Substring(7)) : string.Empty;
        }

        public string text { get; private set; }
    }
}
