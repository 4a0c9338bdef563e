// Stands in for UnityEngine's Time, Application, Screen, Debug, Input, KeyCode, RuntimePlatform and NetworkReachability; the Player sets the settings.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>Simulated time, advanced by Engine.Tick.</summary>
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime;
        internal static int s_FixedCount;
        internal static bool s_InFixed;
        static float s_Delta, s_UnscaledDelta, s_Scale = 1f;

        /// <summary>Game time; inside FixedUpdate the fixed step's time.</summary>
        public static float time => (float)(s_InFixed ? s_FixedTime : s_Time);

        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;

        public static float unscaledTime => (float)s_Unscaled;

        public static float unscaledDeltaTime => s_UnscaledDelta;

        /// <summary>Simulated too: the unscaled time since the first frame.</summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;

        public static float fixedTime => (float)s_FixedTime;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => s_Scale;
            set
            {
                if (value < 0f) Debug.LogError("Time.timeScale cannot be negative.");
                else s_Scale = value;
            }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            s_UnscaledDelta = step;
            s_Unscaled += step;
            s_Delta = step * s_Scale;
            s_Time += s_Delta;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    /// <summary>The settings are plain static properties for the Player to set.</summary>
    public static class Application
    {
        static string s_StreamingAssetsPath;

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        public static string dataPath { get; set; } = Directory.GetCurrentDirectory().Replace('\\', '/') + "/Data";

        public static string persistentDataPath { get; set; } = Directory.GetCurrentDirectory().Replace('\\', '/') + "/Persistent";

        /// <summary>dataPath + "/StreamingAssets" unless set.</summary>
        public static string streamingAssetsPath { get => s_StreamingAssetsPath ?? dataPath + "/StreamingAssets"; set => s_StreamingAssetsPath = value; }

        public static string version { get; set; } = "1.0";

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static bool isPlaying => true;

        /// <summary>Prints, and asks the Player to stop (Engine.QuitRequested); OnApplicationQuit follows at the frame's end.</summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit()");
            Engine.QuitRequested = true;
        }

        /// <summary>Prints the URL (there is no browser).</summary>
        public static void OpenURL(string url) => Console.WriteLine("Application.OpenURL: " + url);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1920;

        public static int height { get; set; } = 1080;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Prints to the console: Log as is, warnings after "Warning: ", errors after "Error: ", exceptions after "Exception: " with their stack trace.</summary>
    public static class Debug
    {
        static string Text(object message) => message?.ToString() ?? "Null";

        public static void Log(object message) => Console.WriteLine(Text(message));

        public static void Log(object message, Object context) => Log(message);

        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + Text(message));

        public static void LogWarning(object message, Object context) => LogWarning(message);

        public static void LogError(object message) => Console.WriteLine("Error: " + Text(message));

        public static void LogError(object message, Object context) => LogError(message);

        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));

        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);

        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    /// <summary>The Player presses keys with PressKey and moves the mouse by setting mousePosition.</summary>
    public static class Input
    {
        static readonly object s_Lock = new object();
        static HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        /// <summary>True during the frame the key went down.</summary>
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key);

        /// <summary>A pressed key is held for one frame.</summary>
        public static bool GetKey(KeyCode key) => s_Down.Contains(key);

        /// <summary>True during the frame after the one it was pressed in.</summary>
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);

        public static bool anyKeyDown => s_Down.Count > 0;

        /// <summary>Stand-in: the key goes down in the next frame and up in the one after.</summary>
        public static void PressKey(KeyCode key)
        {
            lock (s_Lock) s_Pressed.Add(key);
        }

        internal static void NextFrame()
        {
            lock (s_Lock)
            {
                s_Up = s_Down;
                s_Down = s_Pressed;
                s_Pressed = new HashSet<KeyCode>();
            }
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2,
    }
}
