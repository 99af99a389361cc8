using App.Locking;
using LevelLayers;

namespace Components {
/// <summary>
/// A label's own scale; its size is a unit square times that scale. onSizeChanged runs when
/// the size changes; UpdateDelegate refreshes the label's view.
/// </summary>
public class LabelData : ComponentType {
    public static readonly int Key = indexOf(typeof(LabelData));
    public ActionCallback onSizeChanged;
    public ActionCallback UpdateDelegate;
    private float myScaleX = 1f;
    private float myScaleY = 1f;

    public float getScaleX() { return myScaleX; }
    public float getScaleY() { return myScaleY; }

    public void setScaleX(float v) {
        myScaleX = v;
        onSizeChanged?.Invoke();
    }

    public void setScaleY(float v) {
        myScaleY = v;
        onSizeChanged?.Invoke();
    }

    public float getWidth() { return myScaleX; }
    public float getHeight() { return myScaleY; }
}
}
