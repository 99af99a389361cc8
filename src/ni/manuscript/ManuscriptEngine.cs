namespace ni.manuscript
{
    /// <summary>Switch for running level scripts (off while the level editor is open).</summary>
    public static class ManuscriptEngine
    {
        /// <summary>The project has no level scripts, so there is nothing to switch.</summary>
        public static void allowExecution(bool allow)
        {
        }
    }
}
