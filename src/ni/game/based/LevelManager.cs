namespace ni.game.based
{
    public static class LevelManager
    {
        /// <summary>
        /// True while a level is loaded; LevelUpdateSystem runs only then.
        /// </summary>
        public static bool InLevel;
    }
}
