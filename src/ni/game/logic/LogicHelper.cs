using A;
using ni.game.based;

namespace ni.game.logic
{
    /// <summary>
    /// Player progress read from the settings under the profile key: a level is passed when it
    /// has stars (&lt;profile&gt;_STARS_LEVEL_&lt;n&gt; &gt; 0).
    /// </summary>
    public static class LogicHelper
    {
        private static string key(string name)
        {
            return GameContext.getProfileKey() + name;
        }

        private static bool isPassed(int level)
        {
            return GameContext.settings.getInt(key("_STARS_LEVEL_" + level)) > 0;
        }

        public static bool isExtraMode()
        {
            return GameContext.settings.getInt(key("_EXTRA_MODE")) > 0;
        }

        private static int getTotalLevels()
        {
            return isExtraMode() ? GameRules.getTotalLevelsInExtraMode() : GameRules.getTotalLevelsInGame();
        }

        public static int getPassedLevelsCount()
        {
            int count = 0;
            for (int i = 1; i <= getTotalLevels(); i++)
                if (isPassed(i))
                    count++;
            return count;
        }

        /// <summary>
        /// First level without stars; one past the last level when all are passed.
        /// </summary>
        public static int getFirstNotPassedLevel()
        {
            return firstNotPassed(getTotalLevels());
        }

        public static int getFirstNotPassedStandardLevel()
        {
            return firstNotPassed(GameRules.getTotalLevelsInGame());
        }

        private static int firstNotPassed(int total)
        {
            int level = 1;
            while (level <= total && isPassed(level))
                level++;
            return level;
        }

        /// <summary>
        /// The level chosen to play (&lt;profile&gt;_LEVEL_TO_PLAY), else the first not passed.
        /// </summary>
        public static int getLevelToPlay()
        {
            int level = GameContext.settings.getInt(key("_LEVEL_TO_PLAY"));
            return level > 0 ? level : getFirstNotPassedLevel();
        }
    }
}
