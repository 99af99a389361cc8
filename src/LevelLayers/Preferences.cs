using UnityEngine;

namespace LevelLayers {
/// <summary>
/// Editor preferences (check boxes, colours, folded panels), kept through PlayerPrefs.
/// </summary>
public static class Preferences {
    public static bool getBool(string key, bool def) {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetInt(key) != 0 : def;
    }

    public static string getString(string key, string def) {
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : def;
    }

    public static void setBool(string key, bool value, bool save) {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        if (save) PlayerPrefs.Save();
    }
}
}
