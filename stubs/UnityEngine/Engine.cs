// Stand-in for the Unity engine: log, time, application folders and text/texture assets.
using System;
using System.IO;

namespace UnityEngine {
    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application {

        /// <summary>The Assets folder under the working folder.</summary>
        public static string dataPath => Path.Combine(Directory.GetCurrentDirectory(), "Assets");

        /// <summary>$PROGRAM_DATA_DIR, else the user's local data folder + /Program (outside the repository); created on use.</summary>
        public static string persistentDataPath {
            get {
                string dir = Environment.GetEnvironmentVariable("PROGRAM_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "Program");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public class TextAsset : Object {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Texture : Object {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>No pixels: only a name and a size.</summary>
    public class Texture2D : Texture {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public static class Resources {
        /// <summary>Loads Assets/Resources/PATH.txt (a TextAsset) from the working folder, ignoring case in every
        /// segment; a Texture2D request gives a blank 1x1 texture when PATH.png or PATH.txt exists. Null when missing.</summary>
        public static T Load<T>(string path) where T : Object {
            if (typeof(T).IsAssignableFrom(typeof(TextAsset))) {
                string file = find(path + ".txt");
                return file == null ? null : (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            if (typeof(T).IsAssignableFrom(typeof(Texture2D)) && (find(path + ".png") ?? find(path + ".txt")) != null) {
                return (T)(Object)new Texture2D(1, 1) { name = Path.GetFileName(path) };
            }
            return null;
        }

        static string find(string relative) {
            string dir = Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
            return find(dir, relative.Replace('\\', '/').Split('/', StringSplitOptions.RemoveEmptyEntries), 0);
        }

        /// <summary>Tries each entry whose name matches the segment (the exact spelling first), so that folders differing only in case are all searched.</summary>
        static string find(string dir, string[] parts, int i) {
            if (i == parts.Length) return dir;
            bool last = i == parts.Length - 1;
            if (!Directory.Exists(dir)) return null;
            string[] entries = last ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
            Array.Sort(entries, (x, y) => (Path.GetFileName(y) == parts[i]).CompareTo(Path.GetFileName(x) == parts[i]));
            foreach (string e in entries) {
                if (!string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) continue;
                string found = find(e, parts, i + 1);
                if (found != null) return found;
            }
            return null;
        }
    }
}

namespace UnityEngine.Assertions {
    /// <summary>The game's scripts import this namespace and call nothing in it; a namespace exists only through a type.</summary>
    static class Assert { }
}
