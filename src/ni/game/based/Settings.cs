using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    /// Game and profile settings (progress, last map action), kept in PlayerPrefs.
    /// </summary>
    public class Settings
    {
        public string getString(string key)
        {
            return PlayerPrefs.GetString(key, "");
        }

        public int getInt(string key)
        {
            return PlayerPrefs.GetInt(key, 0);
        }
    }
}
