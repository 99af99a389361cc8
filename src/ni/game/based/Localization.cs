using ni.serialization;
using ni.utils.str;

namespace ni.game.based
{
    /// <summary>
    /// Localised texts from Data/Localization (a JSON object of key -> text).
    /// </summary>
    public class Localization
    {
        private JsonSerializer myStrings;

        /// <summary>
        /// An unknown key is returned as it is.
        /// </summary>
        public string getString(Str key)
        {
            if (myStrings == null)
            {
                string text = ResourceLoader.loadText("Data/Localization");
                myStrings = (text == null ? null : JsonSerializer.parse(text)) ?? new JsonSerializer();
            }
            return myStrings.getString(key.String, key.String);
        }
    }
}
