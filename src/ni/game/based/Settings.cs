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

        public void setString(string key, string value)
        {
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }

        public void setInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }
    }
}
