/*
 * Callback types for button clicks and float value changes in the UI.
 */
namespace ni.ui
{
    public delegate void ButtonListener(NIButtonBase b);

    public delegate void MeshButtonListener(NIButtonBaseMesh b);

    public delegate void FloatDelegate(float v);
}
