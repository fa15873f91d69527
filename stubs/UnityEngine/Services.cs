// Stand-in for Unity's engine (UnityEngine): Input, Time, Screen, Application, GUI, Debug, Random, SystemInfo, attributes and enums.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    // Axes, buttons and keys are set by the host; a Down state lasts the next frame only.
    public static class Input
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<string> heldButtons = new HashSet<string>();
        static HashSet<string> pendingButtons = new HashSet<string>(), downButtons = new HashSet<string>();
        static HashSet<string> pendingKeys = new HashSet<string>(), downKeys = new HashSet<string>();
        static HashSet<int> pendingMouse = new HashSet<int>(), downMouse = new HashSet<int>();

        public static void SetAxis(string name, float value) { axes[name] = value; } // stand-in only
        public static void SetButton(string name, bool held) { if (held) heldButtons.Add(name); else heldButtons.Remove(name); } // stand-in only
        public static void PressButton(string name) { pendingButtons.Add(name); } // stand-in only
        public static void PressKey(string name) { pendingKeys.Add(name.ToLowerInvariant()); } // stand-in only
        public static void PressMouseButton(int button) { pendingMouse.Add(button); } // stand-in only
        // stand-in only
        public static void Clear()
        {
            axes.Clear();
            heldButtons.Clear();
            foreach (var s in new[] { pendingButtons, downButtons, pendingKeys, downKeys }) s.Clear();
            pendingMouse.Clear();
            downMouse.Clear();
        }

        internal static void BeginFrame()
        {
            (downButtons, pendingButtons) = (pendingButtons, downButtons);
            (downKeys, pendingKeys) = (pendingKeys, downKeys);
            (downMouse, pendingMouse) = (pendingMouse, downMouse);
        }
        internal static void EndFrame()
        {
            downButtons.Clear();
            downKeys.Clear();
            downMouse.Clear();
        }

        /// <summary>
        /// Unity throws an ArgumentException for an axis not set up in its input settings and
        /// smooths keyboard axes; here an unknown axis reads 0, and a set value is returned as it
        /// is.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static bool GetButton(string buttonName) { return heldButtons.Contains(buttonName) || downButtons.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return downButtons.Contains(buttonName); }
        /// <summary>
        /// In Unity, GetKey stays true while a key is held; here it is true only in the frame after
        /// PressKey, like GetKeyDown. An unknown key name gives false here, where Unity throws.
        /// </summary>
        public static bool GetKey(string name) { return downKeys.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyDown(string name) { return downKeys.Contains(name.ToLowerInvariant()); }
        /// <summary>
        /// The same holds for KeyCode: a held key or mouse button is not tracked, so this matches
        /// GetKeyDown.
        /// </summary>
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        public static bool GetKeyDown(KeyCode key)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6) return downMouse.Contains(key - KeyCode.Mouse0);
            return downKeys.Contains(KeyName(key));
        }
        public static bool GetMouseButtonDown(int button) { return downMouse.Contains(button); }

        internal static string KeyName(KeyCode key)
        {
            if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) return ((int)(key - KeyCode.Alpha0)).ToString();
            switch (key)
            {
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightArrow: return "right";
                case KeyCode.LeftShift: return "left shift";
                case KeyCode.RightShift: return "right shift";
                case KeyCode.LeftControl: return "left ctrl";
                case KeyCode.RightControl: return "right ctrl";
                case KeyCode.LeftAlt: return "left alt";
                case KeyCode.RightAlt: return "right alt";
                case KeyCode.BackQuote: return "`";
                default: return key.ToString().ToLowerInvariant();
            }
        }
    }

    // Virtual time: it advances only with Engine.Step.
    public static class Time
    {
        internal static double timeD, unscaledD;

        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get { return (float)unscaledD; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            timeD += deltaTime;
            unscaledD += dt;
        }
        internal static void ResetClock()
        {
            timeD = unscaledD = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed values; Unity reports the real window size and the display's dpi.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static float dpi { get { return 96f; } }
        public static bool lockCursor { get; set; }
    }

    public static class Application
    {
        public static readonly List<string> OpenedUrls = new List<string>(); // stand-in only
        public static bool QuitRequested { get; private set; } // stand-in only

        public static bool isPlaying { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void LoadLevel(string name) { Engine.LoadLevel(name); }
        /// <summary>
        /// Unity opens the address in the system's browser; here it is only recorded and printed.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("OpenURL: " + url);
        }
        /// <summary>
        /// Unity ends the player; here only QuitRequested is set, and play goes on.
        /// </summary>
        public static void Quit() { QuitRequested = true; }

        internal static void ResetState()
        {
            OpenedUrls.Clear();
            QuitRequested = false;
        }
    }

    // Immediate-mode GUI: draws nothing, records what each frame drew for the host.
    public static class GUI
    {
        public static readonly List<string> LabelsDrawn = new List<string>(); // stand-in only
        public static readonly List<Texture> TexturesDrawn = new List<Texture>(); // stand-in only

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static int depth { get; set; }
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static GUISkin skin { get; set; }
        public static bool enabled { get; set; } = true;

        public static void Label(Rect position, string text) { LabelsDrawn.Add(text); }
        public static void Label(Rect position, string text, GUIStyle style) { LabelsDrawn.Add(text); }
        public static void DrawTexture(Rect position, Texture image) { TexturesDrawn.Add(image); }
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { TexturesDrawn.Add(image); }

        internal static void ResetRecord()
        {
            LabelsDrawn.Clear();
            TexturesDrawn.Clear();
        }
        internal static void ResetAll()
        {
            ResetRecord();
            color = backgroundColor = Color.white;
            depth = 0;
            matrix = Matrix4x4.identity;
            skin = null;
            enabled = true;
        }
    }

    public class GUIStyle
    {
        public GUIStyle() { }
        /// <summary>
        /// This copy constructor copies nothing, unlike Unity's, which takes over the other style's
        /// settings.
        /// </summary>
        public GUIStyle(GUIStyle other) { }
    }

    // Messages go to stderr, as a player's log would, and are kept for the host.
    public static class Debug
    {
        public static readonly List<string> Messages = new List<string>(); // stand-in only: "Log: ...", "Warning: ...", "Error: ...", "Exception: ..."

        static void Write(string kind, object message)
        {
            string line = kind + ": " + message;
            Messages.Add(line);
            Console.Error.WriteLine(line);
        }
        public static void Log(object message) { Write("Log", message); }
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        /// <summary>
        /// A seed gives a different sequence than it does in Unity, because System.Random draws the
        /// numbers.
        /// </summary>
        public static void InitState(int seed) { rng = new System.Random(seed); }
        public static float value { get { return rng.Next(0, 16777217) / 16777216f; } }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        public static float Range(float min, float max) { return min + (max - min) * value; }
    }

    public static class SystemInfo
    {
        static string deviceId;

        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId == null)
                    deviceId = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes("device:" + Environment.MachineName))).ToLowerInvariant();
                return deviceId;
            }
        }

        public static void SetDeviceUniqueIdentifier(string id) { deviceId = id; } // stand-in only: null restores the machine's id
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }

    // AddComponent adds the required components first, as Unity does.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2)
        {
            m_Type2 = requiredComponent3;
        }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
    public enum ScaleMode { StretchToFill = 0, ScaleAndCrop = 1, ScaleToFit = 2 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, BackQuote = 96,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }
}
