using System.Collections.Generic;
using ni.game.based;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic
{
    /// <summary>
    /// Game object descriptors (GameContext.Descriptions). A key "name#sequence[$variant]" is
    /// described by the file Data/Descriptors/&lt;name&gt;.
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
            if (!myDescriptors.TryGetValue(name, out descriptor))
            {
                string path = "Data/Descriptors/" + name;
                string text = ResourceLoader.loadText(path);
                JsonSerializer data = text == null ? null : JsonSerializer.parse(text);
                descriptor = data == null ? null : new GameObjectDescriptor("Resources/Common/" + path, data);
                myDescriptors.Add(name, descriptor);
            }
            return descriptor;
        }
    }
}
