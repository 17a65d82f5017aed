// Stand-in for the Unity engine (UnityEngine and its SocialPlatforms and Networking namespaces): Time,
// Input, Debug, PlayerPrefs, Application, Resources, TextAsset and Social. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>Frame time, advanced only by EngineLoop.Tick.</summary>
    public static class Time
    {
        internal static double s_Time;
        static float s_TimeScale = 1f;

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)s_Time;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = Math.Max(0f, value);
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * s_TimeScale;
            s_Time += deltaTime;
            frameCount++;
        }
    }

    /// <summary>The mouse; the host sets it with the stand-in-only SetMousePosition and SetMouseButton.</summary>
    public static class Input
    {
        static readonly bool[] s_Held = new bool[3];
        static readonly bool[] s_Down = new bool[3];
        static readonly bool[] s_Up = new bool[3];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && s_Held[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && s_Down[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && s_Up[button];

        /// <summary>Stand-in only: moves the pointer (screen pixels).</summary>
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        /// <summary>
        /// Stand-in only: presses or releases a button (0 left, 1 right, 2 middle). A change sets the
        /// Down or Up flag, which holds until the end of the next Tick.
        /// </summary>
        public static void SetMouseButton(int button, bool isDown)
        {
            if (s_Held[button] != isDown)
                (isDown ? s_Down : s_Up)[button] = true;
            s_Held[button] = isDown;
        }

        internal static void EndFrame()
        {
            Array.Clear(s_Down, 0, 3);
            Array.Clear(s_Up, 0, 3);
        }
    }

    /// <summary>Writes to the console. Stand-in only: Quiet silences Log.</summary>
    public static class Debug
    {
        public static bool Quiet;

        public static void Log(object message) => Write("[Log] ", message, !Quiet);
        public static void LogError(object message) => Write("[Error] ", message, true);
        public static void LogException(Exception exception) => Write("[Exception] ", exception, true);

        static void Write(string prefix, object message, bool shown)
        {
            if (shown)
                Console.WriteLine(prefix + (message ?? "Null"));
        }
    }

    /// <summary>Kept in memory for the life of the process.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) => s_Values[key] = value;
        public static void SetString(string key, string value) => s_Values[key] = value;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => s_Values.ContainsKey(key);
        public static void DeleteKey(string key) => s_Values.Remove(key);
        public static void DeleteAll() => s_Values.Clear();

        public static void Save() { }
    }

    public static class Application
    {
        public static bool isPlaying => true;

        /// <summary>Calls OnApplicationQuit on every live script; the process goes on.</summary>
        public static void Quit() => EngineLoop.ApplicationQuit();
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public string text => Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');

        public override string ToString() => text;
    }

    /// <summary>
    /// Loads from the Resources folder beside the program: "path.xml", ".txt", ".json" or ".bytes"
    /// as a TextAsset. A Material, Sprite or Texture by name is a blank placeholder of that name.
    /// </summary>
    public static class Resources
    {
        static readonly string[] s_TextExtensions = { ".xml", ".txt", ".json", ".bytes" };
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = Path.GetFileName(path);
            string key = systemTypeInstance.Name + ":" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && Object.IsAlive(cached))
                return cached;
            Object loaded = null;
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
                foreach (string ext in s_TextExtensions)
                    if (loaded == null && File.Exists(file + ext))
                        loaded = new TextAsset(name, File.ReadAllBytes(file + ext));
            }
            else if (systemTypeInstance == typeof(Material))
                loaded = new Material(name);
            else if (systemTypeInstance == typeof(Sprite))
                loaded = new Sprite { name = name };
            else if (systemTypeInstance == typeof(Texture2D) || systemTypeInstance == typeof(Texture))
                loaded = new Texture2D(1, 1) { name = name };
            if (loaded != null)
                s_Cache[key] = loaded;
            return loaded;
        }
    }

    /// <summary>
    /// Stand-in of the platform's games sign-in service: signing in always succeeds; a progress
    /// report succeeds only while the user is signed in.
    /// </summary>
    public static class Social
    {
        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        static readonly LocalUser s_LocalUser = new LocalUser();

        /// <summary>Stand-in only: the ids reported successfully, in order.</summary>
        public static readonly List<string> ReportedAchievements = new List<string>();

        /// <summary>Stand-in only: how many times the achievements UI was shown.</summary>
        public static int AchievementsUIShown;

        public static ILocalUser localUser => s_LocalUser;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (s_LocalUser.authenticated)
                ReportedAchievements.Add(achievementID);
            callback?.Invoke(s_LocalUser.authenticated);
        }

        public static void ShowAchievementsUI() => AchievementsUIShown++;

        /// <summary>Stand-in only: signs the user out (a fresh player).</summary>
        public static void SignOut() => s_LocalUser.authenticated = false;
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }

        void Authenticate(System.Action<bool> callback);
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Exists so that the namespace exists (the scripts name it); it sends nothing.</summary>
    public class UnityWebRequest
    {
        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url) => this.url = url;

        public string url { get; set; }
    }
}
