// Stand-in for drawing: in Unity this component draws the frame of the 4:3 work area over the editor window.
using UnityEngine;

namespace Components
{
    /// <summary>Marks the editor window as showing the 4:3 work area frame.</summary>
    public class WorkScreen4x3 : MonoBehaviour
    {
    }
}
