namespace dracula.ui
{
    /// <summary>
    /// Drawing layer and order of the map's tooltips.
    /// </summary>
    public static class PopupResources
    {
        public static int getTooltipLayer()
        {
            return 5;
        }

        public static int getTooltipOrder()
        {
            return 100;
        }
    }
}
