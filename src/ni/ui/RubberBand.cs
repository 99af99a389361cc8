using UnityEngine;

using A;

namespace ni.ui
{
    /// <summary>
    /// A left-button drag that starts on empty space fires a RubberBandSelectionEvent with the
    /// dragged rectangle in viewport coordinates when the button is released.
    /// </summary>
    public class RubberBand : MonoBehaviour
    {
        private bool myActive;
        private Vector3 myStart;

        private void Update()
        {
            Camera camera = Camera.main;
            Vector3 world = camera.ScreenToWorldPoint(Input.mousePosition);
            Vector3 viewport = camera.WorldToViewportPoint(world);
            if (Input.GetMouseButtonDown(0))
            {
                myActive = GameContext.Ui.pick(world) == null;
                myStart = viewport;
            }
            if (myActive && Input.GetMouseButtonUp(0))
            {
                myActive = false;
                GameContext.EventBus.fireEvent(new RubberBandSelectionEvent(Rect.MinMaxRect(
                    Mathf.Min(myStart.x, viewport.x), Mathf.Min(myStart.y, viewport.y),
                    Mathf.Max(myStart.x, viewport.x), Mathf.Max(myStart.y, viewport.y))));
            }
        }
    }
}
