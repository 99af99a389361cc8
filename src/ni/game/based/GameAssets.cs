using UnityEngine;

using ni.utils.str;

namespace ni.game.based
{
    /// <summary>Loads assets under Assets/Resources/Common/.</summary>
    public class GameAssets
    {
        public Asset<T> load<T>(Str path) where T : Object
        {
            return new Asset<T>(Resources.Load<T>("Common/" + path.String));
        }
    }

    public class Asset<T>
    {
        private readonly T myAsset;

        public Asset(T asset)
        {
            myAsset = asset;
        }

        /// <summary>The loaded asset, null when the resource is missing.</summary>
        public T getAsset()
        {
            return myAsset;
        }
    }
}
