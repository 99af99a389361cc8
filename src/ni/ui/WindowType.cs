namespace ni.ui
{
    /// <summary>Window layer; later members are placed nearer the camera.</summary>
    public enum WindowType
    {
        Normal,
        HUD,
        System,
        Tooltip
    }
}
