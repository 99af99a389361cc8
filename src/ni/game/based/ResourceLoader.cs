using UnityEngine;

namespace ni.game.based
{
    /// <summary>Text resources under Assets/Resources/Common/.</summary>
    public static class ResourceLoader
    {
        /// <summary>Text of Common/PATH.txt (case ignored), or null when missing.</summary>
        public static string loadText(string pathUnderCommon)
        {
            TextAsset asset = Resources.Load<TextAsset>("Common/" + pathUnderCommon);
            return asset == null ? null : asset.text;
        }
    }
}
