/*
 * Descriptors are loaded on first request and cached by the full key. The text before '#' picks
 * the resource file.
 */
using System.Collections.Generic;
using ni.game.based;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic
{
    /// <summary>
    /// Game object descriptors (GameContext.Descriptions). The file Data/Descriptors/&lt;name&gt;
    /// describes the key "name"; a key "name#sequence[$variant]" by its member of that name there.
    /// </summary>
    public class Descriptions
    {
        private readonly Dictionary<string, GameObjectDescriptor> myDescriptors = new Dictionary<string, GameObjectDescriptor>();

        public GameObjectDescriptor getGameObjectDescriptor(Str key)
        {
            string name = key.String;
            int hash = name.IndexOf('#');
            if (hash >= 0)
                name = name.Substring(0, hash);

            GameObjectDescriptor descriptor;
            // A missing file or member is cached as null too, so a later call returns null without
            // loading again.
            if (!myDescriptors.TryGetValue(key.String, out descriptor))
            {
                string path = "Data/Descriptors/" + name;
                string text = ResourceLoader.loadText(path);
                JsonSerializer data = text == null ? null : JsonSerializer.parse(text);
                if (data != null && hash >= 0)
                    data = data.getObject(key.String);
                // The path recorded in the descriptor is relative to Assets and has no extension.
                descriptor = data == null ? null : new GameObjectDescriptor("Resources/Common/" + path, data);
                myDescriptors.Add(key.String, descriptor);
            }
            return descriptor;
        }
    }
}
