// Stand-in for Unity's runtime services: simulated Time, Input set by the host, Screen, Application,
// PlayerPrefs on disk, Debug, the yield instructions and the attributes that the game uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime
        {
            // Fixed at 1/60 in this stub, unlike Unity, where it is the measured time of the last
            // frame.
            get { return 1f / 60; }
        }

        public static float fixedDeltaTime
        {
            get { return 0.02f; }
        }

        public static float time
        {
            get { return (float)Engine.now; }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32
    }

    /// <summary>
    /// Keys and mouse button 0, set by the host before a frame; a key tap is down and up in one frame.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> tapped = new HashSet<KeyCode>();
        private static bool mouseDown, mouseUp, mouseHeld;

        public static Vector3 mousePosition { get; private set; }

        public static bool anyKeyDown
        {
            get { return tapped.Count > 0 || mouseDown; }
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return tapped.Contains(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && (mouseHeld || mouseDown);
        }

        /// <summary>
        /// Host member: a tap of the key in the next frame.
        /// </summary>
        public static void TapKey(KeyCode key)
        {
            tapped.Add(key);
        }

        /// <summary>
        /// Host member: the finger (mouse button 0) is on the screen at position, or lifted.
        /// </summary>
        public static void Touch(bool pressed, Vector3 position)
        {
            mouseDown |= pressed && !mouseHeld;
            mouseUp |= !pressed && (mouseHeld || mouseDown);
            mouseHeld = pressed;
            mousePosition = position;
        }

        internal static void EndFrame()
        {
            tapped.Clear();
            mouseDown = mouseUp = false;
        }
    }

    public static class Screen
    {
        public static int width
        {
            // Always 1080 in this stub, unlike Unity, which gives the real screen width.
            get { return 1080; }
        }
    }

    public enum SystemLanguage
    {
        Belarusian,
        English,
        Russian,
        Ukrainian
    }

    public static class Application
    {
        private static string dataPath;

        /// <summary>
        /// Set by the host; the folder is created if missing.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Has a setter in this stub, unlike Unity, where the path is read-only and set by the
            // platform.
            set { dataPath = value; }
        }

        /// <summary>
        /// Settable in this stub, like systemLanguage below; Unity's are read-only, and here the
        /// language comes from the LANG environment variable, with English for any other code.
        /// </summary>
        public static string version { get; set; } = "";

        public static SystemLanguage systemLanguage { get; set; } = FromLanguageCode(Environment.GetEnvironmentVariable("LANG"));

        private static SystemLanguage FromLanguageCode(string lang)
        {
            string code = (lang ?? "").Split('_', '.')[0];
            return code == "ru" ? SystemLanguage.Russian : code == "uk" ? SystemLanguage.Ukrainian : code == "be" ? SystemLanguage.Belarusian : SystemLanguage.English;
        }

        /// <summary>
        /// The phone's browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            // Only writes a line to Engine.Out in this stub; Unity opens the URL.
            Engine.Out.WriteLine("OpenURL " + url);
        }

        public static void Quit()
        {
            Engine.quitRequested = true;
        }
    }

    /// <summary>
    /// Ints and strings; Save writes them to a file in persistentDataPath, read back on first use.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> prefs;

        private static string file
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, object> stored
        {
            get
            {
                if (prefs == null)
                    prefs = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : new Dictionary<string, object>();
                return prefs;
            }
        }

        public static bool HasKey(string key)
        {
            return stored.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return stored.TryGetValue(key, out object value) && value is long number ? (int)number : 0;
        }

        public static string GetString(string key)
        {
            return stored.TryGetValue(key, out object value) && value is string text ? text : "";
        }

        public static void SetInt(string key, int value)
        {
            stored[key] = (long)value;
        }

        public static void SetString(string key, string value)
        {
            stored[key] = value;
        }

        public static void Save()
        {
            File.WriteAllText(file, JsonConvert.SerializeObject(stored));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Out.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Engine.Out.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Engine.Out.WriteLine("Exception: " + exception);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal double until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A coroutine waits on it as on a nested routine that yields null while keepWaiting is true.
    /// </summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string scene;

        public bool isDone { get; internal set; }
        /// <summary>
        /// Starts false in this stub, unlike Unity, where it defaults to true, so an async load
        /// waits until the game sets it.
        /// </summary>
        public bool allowSceneActivation { get; set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal int waitFrame;
        internal int waitFixedStep;
        internal bool done;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }
}
