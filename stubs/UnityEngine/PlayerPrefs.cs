// Stand-in for the Unity engine: preferences kept in one plain text file (prefs.txt under Application.persistentDataPath).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine {
    /// <summary>File lines: type letter (i, f, s), key and value separated by tabs, with \t, \n and \\ escaped.
    /// Every change is written at once; the file is read again when the data folder changes.</summary>
    public static class PlayerPrefs {
        static Dictionary<string, object> ourValues;
        static string ourFile;

        static Dictionary<string, object> values() {
            string file = Path.Combine(Application.persistentDataPath, "prefs.txt");
            if (ourValues != null && file == ourFile) return ourValues;
            ourFile = file;
            ourValues = new Dictionary<string, object>();
            if (!File.Exists(file)) return ourValues;
            foreach (string line in File.ReadAllLines(file)) {
                string[] f = line.Split('\t');
                if (f.Length != 3) continue;
                string key = unescape(f[1]), v = unescape(f[2]);
                if (f[0] == "i" && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) ourValues[key] = i;
                else if (f[0] == "f" && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float x)) ourValues[key] = x;
                else if (f[0] == "s") ourValues[key] = v;
            }
            return ourValues;
        }

        static void set(string key, object value) {
            values()[key] = value;
            // This stub writes the file on every set, whereas Unity keeps changes in memory and
            // writes them to disk on quit or on Save.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0) => values().TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => values().TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => values().TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) { set(key, value); }
        public static void SetFloat(string key, float value) { set(key, value); }
        public static void SetString(string key, string value) { set(key, value ?? ""); }
        public static bool HasKey(string key) => values().ContainsKey(key);

        public static void DeleteAll() {
            values().Clear();
            Save();
        }

        public static void Save() {
            var sb = new StringBuilder();
            foreach (var e in values()) {
                string type = e.Value is int ? "i" : e.Value is float ? "f" : "s";
                string v = e.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : e.Value.ToString();
                sb.Append(type).Append('\t').Append(escape(e.Key)).Append('\t').Append(escape(v)).Append('\n');
            }
            File.WriteAllText(ourFile, sb.ToString());
        }

        static string escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        static string unescape(string s) {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++) {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length) {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                } else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
