/*
 * Wraps a System.Text.Json JsonObject as a small tree that can be both written and read. The add
 * methods store values under keys. addObject and addArray return wrappers around the new child
 * nodes, so writes through those wrappers land inside this object. Reads go through textOf, which
 * turns any node into text; the typed getters then parse that text and fall back to the default
 * when parsing fails. getObject and getArray wrap the existing child node rather than a copy.
 * serialize writes indented JSON.
 */
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using ni.utils.str;

namespace ni.serialization {
/// <summary>
/// One JSON object, built with add* and read with get*; keys keep insertion order and add
/// overwrites an existing key in place.
/// </summary>
public class JsonSerializer {
    /// <summary>
    /// Relaxed escaping leaves non-ASCII characters and symbols such as + or &lt; unescaped in the
    /// output.
    /// </summary>
    private static readonly JsonSerializerOptions ourWriteOptions = new JsonSerializerOptions {
        WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    private readonly JsonObject myObject;

    public JsonSerializer() : this(new JsonObject()) {
    }

    private JsonSerializer(JsonObject obj) {
        myObject = obj;
    }

    /// <summary>Null when the text is not a JSON object.</summary>
    public static JsonSerializer parse(string text) {
        if (text == null) return null;
        try {
            // Valid JSON that is not an object, such as an array or a number, also gives null.
            return JsonNode.Parse(text) is JsonObject obj ? new JsonSerializer(obj) : null;
        } catch (JsonException) {
            return null;
        }
    }

    public void add(string key, string value) {
        myObject[key] = value;
    }

    public void add(string key, Str value) {
        // A null Str stores a JSON null, which getString reads back as the default.
        myObject[key] = value?.String;
    }

    public void add(string key, int value) {
        myObject[key] = value;
    }

    public void add(string key, float value) {
        myObject[key] = value;
    }

    public void add(string key, bool value) {
        myObject[key] = value;
    }

    /// <summary>Adds a copy of the object.</summary>
    public void add(string key, JsonSerializer value) {
        // A clone is needed because a node can belong to only one parent; later changes to value
        // do not reach the stored copy.
        myObject[key] = value.myObject.DeepClone();
    }

    public JsonSerializer addObject(string key) {
        var obj = new JsonObject();
        myObject[key] = obj;
        return new JsonSerializer(obj);
    }

    /// <summary>arg is not used.</summary>
    public Array addArray(string key, object arg) {
        var array = new JsonArray();
        myObject[key] = array;
        return new Array(array);
    }

    public bool has(string key) {
        return myObject.ContainsKey(key);
    }

    /// <summary>The value's text (numbers and booleans too), or def when absent or null.</summary>
    public string getString(string key, string def) {
        // The indexer gives null for a missing key, so an absent key and a JSON null both yield
        // def.
        return textOf(myObject[key]) ?? def;
    }

    public Str getStr(string key) {
        return Str.create(getString(key, null));
    }

    public int getInt(string key, int def) {
        string text = getString(key, null);
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
        // Integer text parses directly; other numbers are truncated toward zero, so 2.9 gives 2
        // and -2.9 gives -2.
        return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int) d : def;
    }

    public float getFloat(string key, float def) {
        return float.TryParse(getString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : def;
    }

    public bool getBool(string key, bool def) {
        // bool.TryParse accepts true or false in any letter case, and a stored JSON true reads
        // back through its text "true".
        return bool.TryParse(getString(key, null), out bool b) ? b : def;
    }

    public JsonSerializer getObject(string key) {
        return myObject[key] is JsonObject obj ? new JsonSerializer(obj) : null;
    }

    public Array getArray(string key) {
        return myObject[key] is JsonArray array ? new Array(array) : null;
    }

    public string serialize() {
        return myObject.ToJsonString(ourWriteOptions);
    }

    private static string textOf(JsonNode node) {
        if (node == null) return null;
        // String values come back unquoted; numbers, booleans, objects and arrays come back as
        // their JSON text, so 5 gives "5".
        if (node is JsonValue value && value.TryGetValue(out string s)) return s;
        return node.ToJsonString();
    }

    /// <summary>A JSON array of objects or of plain values.</summary>
    public class Array {
        private readonly JsonArray myArray;

        internal Array(JsonArray array) {
            myArray = array;
        }

        public JsonSerializer addItem() {
            var obj = new JsonObject();
            myArray.Add(obj);
            return new JsonSerializer(obj);
        }

        public int size() {
            return myArray.Count;
        }

        /// <summary>Null when the item is not an object.</summary>
        public JsonSerializer getItem(int index) {
            // An index outside the array throws from JsonArray instead of returning null.
            return myArray[index] is JsonObject obj ? new JsonSerializer(obj) : null;
        }

        public string getValue(int index) {
            return textOf(myArray[index]);
        }
    }
}
}
