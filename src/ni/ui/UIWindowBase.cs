namespace ni.ui
{
    /// <summary>Base of top-level windows.</summary>
    public class UIWindowBase : UIWindowBaseObject
    {
    }
}
