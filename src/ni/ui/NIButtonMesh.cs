/*
 * Plain mesh button with the base class's click behaviour and no additions.
 */
namespace ni.ui
{
    public class NIButtonMesh : NIButtonBaseMesh
    {
    }
}
