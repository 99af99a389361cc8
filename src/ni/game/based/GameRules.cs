/*
 * Reads the game settings from the JSON text resource Data/GameRules on first access and caches
 * the parsed result in a static field. Each getter reads one key and falls back to its own
 * default. If the file is missing or does not parse, an empty serializer is used, so every getter
 * returns its default.
 */
using A;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    /// Game rules read once from Data/GameRules (JSON).
    /// </summary>
    public static class GameRules
    {
        /// <summary>
        /// Parsed once and never reloaded.
        /// </summary>
        private static JsonSerializer ourRules;

        private static JsonSerializer rules()
        {
            if (ourRules == null)
            {
                string text = ResourceLoader.loadText("Data/GameRules");
                // A missing resource or a null result from parse leaves an empty serializer, so
                // later calls do not try to load again.
                ourRules = (text == null ? null : JsonSerializer.parse(text)) ?? new JsonSerializer();
            }
            return ourRules;
        }

        /// <summary>
        /// Defaults to 4. EELevelObject sizes its layer arrays from this value once.
        /// </summary>
        public static int getLayerCount() { return rules().getInt("layerCount", 4); }

        public static bool isLocConstructionEnabled() { return rules().getBool("locConstruction", false); }

        public static int getMainLevelCount() { return rules().getInt("mainLevelCount", 0); }

        public static int getBonusLevelCount() { return rules().getInt("bonusLevelCount", 0); }

        public static int getMapLevelCount() { return rules().getInt("mapLevelCount", 0); }

        /// <summary>
        /// Levels on the map in the standard mode: the main levels.
        /// </summary>
        public static int getTotalLevelsInGame() { return getMainLevelCount(); }

        /// <summary>
        /// Falls back to the main level count when the key is absent.
        /// </summary>
        public static int getTotalLevelsInExtraMode() { return rules().getInt("totalLevelsInExtraMode", getMainLevelCount()); }

        public static bool isDebugMode() { return rules().getBool("debugMode", false); }

        public static bool isHiddenLevelsVisible() { return rules().getBool("hiddenLevelsVisible", false); }

        public static Str getEditorModelName() { return Str.create(rules().getString("editorModelName", "")); }

        public static Texture getBorderTexture()
        {
            // Loaded through GameAssets, so this is null when the resource is missing.
            return GameContext.GameAssets.load<Texture>(Str.create(rules().getString("borderTexture", ""))).getAsset();
        }

        public static float getBorderRadius() { return rules().getFloat("borderRadius", 0f); }

        public static float getBorderParallaxRadius() { return rules().getFloat("borderParallaxRadius", 0f); }

        public static Str getEditorWindowPath() { return Str.create(rules().getString("editorWindowPath", "")); }

        public static float getSmallSelectorScaleX() { return rules().getFloat("smallSelectorScaleX", 1f); }

        public static float getSmallSelectorScaleY() { return rules().getFloat("smallSelectorScaleY", 1f); }
    }
}
