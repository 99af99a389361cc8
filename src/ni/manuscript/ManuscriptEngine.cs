namespace ni.manuscript
{
    /// <summary>Switch for running level scripts (off while the level editor is open).</summary>
    public static class ManuscriptEngine
    {
        private static bool ourExecutionAllowed = true;

        public static void allowExecution(bool allow)
        {
            ourExecutionAllowed = allow;
        }

        public static bool isExecutionAllowed()
        {
            return ourExecutionAllowed;
        }
    }
}
