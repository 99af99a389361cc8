using System.Collections.Generic;
using ni.game.logic.features;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic
{
    /// <summary>
    /// Description of a game object: its features by name, from a descriptor file.
    /// </summary>
    public class GameObjectDescriptor
    {
        private readonly string myFileName;
        private readonly JsonSerializer myData;
        private readonly Dictionary<Str, FeatureBase> myFeatures = new Dictionary<Str, FeatureBase>();

        public GameObjectDescriptor(string fileName, JsonSerializer data)
        {
            myFileName = fileName;
            myData = data;
        }

        /// <summary>
        /// The descriptor's file, relative to the Assets folder, without extension.
        /// </summary>
        public string getFileName()
        {
            return myFileName;
        }

        /// <summary>
        /// The feature under "features"/name, or null.
        /// </summary>
        public FeatureBase getFeature(Str name)
        {
            FeatureBase feature;
            if (!myFeatures.TryGetValue(name, out feature))
            {
                JsonSerializer features = myData.getObject("features");
                JsonSerializer data = features == null ? null : features.getObject(name.String);
                feature = data == null ? null : FeatureBase.create(name.String, data);
                myFeatures.Add(name, feature);
            }
            return feature;
        }
    }
}
