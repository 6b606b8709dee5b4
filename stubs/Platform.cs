// Stand-in for the Unity engine (UnityEngine): input, screen, camera, PlayerPrefs and Application.
// Input is state that the host or a test sets (SetMousePosition, PressMouseButton, PressKey, SetAxis,
// PressButton: host API, not Unity's); "down" states last until the end of the next Engine.Frame().
// PlayerPrefs and Application.persistentDataPath use the folder named by the environment variable
// HIVE_DATA_PATH (default: ./userdata under the current directory).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Space = 32,
        Alpha1 = 49,
        Alpha2 = 50,
        Keypad1 = 257,
        Keypad2 = 258,
    }

    public static class Input
    {
        // The project's Input Manager settings: axis and button names that exist.
        static readonly HashSet<string> s_inputNames = new HashSet<string>
        {
            "Horizontal", "Vertical", "VerticalJS", "Cancel", "CancelJS", "Submit", "Fire1", "Mouse X", "Mouse Y",
        };

        static readonly HashSet<int> s_mouseHeld = new HashSet<int>();
        static readonly HashSet<int> s_mouseDown = new HashSet<int>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static readonly HashSet<string> s_buttonsDown = new HashSet<string>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        public static bool anyKeyDown => s_keysDown.Count > 0 || s_mouseDown.Count > 0 || s_buttonsDown.Count > 0;

        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => s_mouseDown.Contains(button);
        public static bool GetMouseButton(int button) => s_mouseHeld.Contains(button);

        public static bool GetButtonDown(string buttonName)
        {
            Check(buttonName, "Button");
            return s_buttonsDown.Contains(buttonName);
        }

        public static float GetAxisRaw(string axisName)
        {
            Check(axisName, "Axis");
            return s_axes.TryGetValue(axisName, out var v) ? v : 0f;
        }

        // ---- host API ----

        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        // GetMouseButtonDown is true for the next frame; GetMouseButton until ReleaseMouseButton.
        public static void PressMouseButton(int button)
        {
            s_mouseDown.Add(button);
            s_mouseHeld.Add(button);
        }

        public static void ReleaseMouseButton(int button) => s_mouseHeld.Remove(button);

        // GetKeyDown and anyKeyDown are true for the next frame.
        public static void PressKey(KeyCode key) => s_keysDown.Add(key);

        // GetAxisRaw returns the value until it is set again.
        public static void SetAxis(string axisName, float value)
        {
            Check(axisName, "Axis");
            s_axes[axisName] = value;
        }

        // GetButtonDown (and anyKeyDown) is true for the next frame.
        public static void PressButton(string buttonName)
        {
            Check(buttonName, "Button");
            s_buttonsDown.Add(buttonName);
        }

        static void Check(string name, string kind)
        {
            if (name == null || !s_inputNames.Contains(name))
                throw new ArgumentException("Input " + kind + " " + name + " is not setup.\n To change the input settings use: Edit -> Settings -> Input");
        }

        internal static void EndFrame()
        {
            s_mouseDown.Clear();
            s_keysDown.Clear();
            s_buttonsDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_mouseHeld.Clear();
            s_axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    // Settable by the host; 1920x1080 after Engine.Reset.
    public static class Screen
    {
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;

        internal static void Reset()
        {
            width = 1920;
            height = 1080;
        }
    }

    public sealed class Camera : Behaviour
    {
        // The first enabled Camera on an active object tagged "MainCamera", in creation order.
        public static Camera main
        {
            get
            {
                foreach (var go in Engine.Objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled) return cam;
                    }
                return null;
            }
        }

        // Screen pixels to world units: origin at the screen's centre, 100 pixels a unit, offset by the
        // camera's position; z is the camera's z plus the given z.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - Screen.width / 2f) / 100f + c.x,
                               (position.y - Screen.height / 2f) / 100f + c.y,
                               position.z + c.z);
        }
    }

    public enum SystemLanguage
    {
        Belarusian = 3,
        English = 10,
        French = 14,
        German = 15,
        Russian = 30,
        Ukrainian = 38,
    }

    public static class Application
    {
        static SystemLanguage? s_language;

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("HIVE_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "userdata");
                path = Path.GetFullPath(path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // From CultureInfo.CurrentUICulture (ru, uk, be, else English) unless the host sets it.
        public static SystemLanguage systemLanguage
        {
            get
            {
                if (s_language.HasValue) return s_language.Value;
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ru": return SystemLanguage.Russian;
                    case "uk": return SystemLanguage.Ukrainian;
                    case "be": return SystemLanguage.Belarusian;
                    default: return SystemLanguage.English;
                }
            }
            set => s_language = value;
        }
    }

    // Kept in PlayerPrefs.txt in Application.persistentDataPath; every Set writes the file.
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static Dictionary<string, string> s_values;
        static string s_loadedFrom;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue)
            => Values.TryGetValue(key, out var v) ? v : defaultValue;

        public static void SetString(string key, string value)
        {
            Values[key] = value ?? "";
            Write();
        }

        static string FilePath => Path.Combine(Application.persistentDataPath, FileName);

        // Loaded on first use, again after Engine.Reset and whenever HIVE_DATA_PATH names another folder.
        static Dictionary<string, string> Values
        {
            get
            {
                var file = FilePath;
                if (s_values == null || s_loadedFrom != file) Load(file);
                return s_values;
            }
        }

        internal static void Reload() => s_values = null;

        static void Load(string file)
        {
            s_values = new Dictionary<string, string>();
            s_loadedFrom = file;
            if (!File.Exists(file)) return;
            foreach (var line in File.ReadAllLines(file, Encoding.UTF8))
            {
                var parts = line.Split('\t');
                if (parts.Length == 2) s_values[Unescape(parts[0])] = Unescape(parts[1]);
            }
        }

        static void Write()
        {
            var sb = new StringBuilder();
            foreach (var pair in Values)
            {
                sb.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            }
            File.WriteAllText(FilePath, sb.ToString(), new UTF8Encoding(false));
        }

        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string Unescape(string s)
        {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
