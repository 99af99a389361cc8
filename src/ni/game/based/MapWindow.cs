using ni.camera;
using ni.ui;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    /// Base of the map screen: a scrollable layer dragged with the mouse and kept over the
    /// screen, a logo, and hooks for level buttons that subclasses fill.
    /// </summary>
    public class MapWindow : BaseObject
    {
        public MeshAnimatorObject myLogo;
        public bool myIsPlayButtonPressed;
        public int myFirstNotPassedLevel;

        private MeshAnimatorObject myScrollableLayer;
        private Vector2 myScrollableSize;
        private bool myIsScrollLocked;
        private Vector3 myLastLayerPosition;
        private bool myIsLayerMoved;

        protected override void onCreated()
        {
            base.onCreated();
            listenEvents<ScreenSizeEvent>(onChangeScreenSize);
            setLogoPosition();
        }

        /// <summary>
        /// Makes the layer (of size w x h) scrollable by dragging it.
        /// </summary>
        public void setLayerScrollable(MeshAnimatorObject layer, float w, float h)
        {
            myScrollableLayer = layer;
            myScrollableSize = new Vector2(w, h);
            layer.enableDD(true);
            layer.setDDListeners(null, delta =>
            {
                if (!myIsScrollLocked)
                {
                    Vector3 p = layer.transform.localPosition;
                    setScrollableLayerPosition(p.x + delta.x, p.y + delta.y);
                }
            }, null);
            myLastLayerPosition = layer.transform.localPosition;
        }

        /// <summary>
        /// Moves the layer, clamped so that it still covers the screen.
        /// </summary>
        public void setScrollableLayerPosition(float x, float y)
        {
            if (myScrollableLayer == null)
                return;
            Camera camera = Camera.main;
            float halfH = camera != null ? camera.orthographicSize : 5f;
            float halfW = camera != null ? halfH * camera.aspect : halfH * CameraUtils.ASPECT_4_BY_3;
            float maxX = Mathf.Max(0f, myScrollableSize.x / 2 - halfW);
            float maxY = Mathf.Max(0f, myScrollableSize.y / 2 - halfH);
            Vector3 p = myScrollableLayer.transform.localPosition;
            myScrollableLayer.transform.localPosition = new Vector3(Mathf.Clamp(x, -maxX, maxX), Mathf.Clamp(y, -maxY, maxY), p.z);
        }

        public void setScrollLocked(bool locked)
        {
            myIsScrollLocked = locked;
        }

        /// <summary>
        /// True when the scrollable layer moved during the last frame.
        /// </summary>
        public bool isScrollableLayerWasMoved()
        {
            return myIsLayerMoved;
        }

        protected virtual void setStars(NIButtonBaseMesh button, int levelNum)
        {
        }

        protected virtual void lockAllButtons()
        {
        }

        protected virtual void setLogoPosition()
        {
        }

        protected virtual void onChangeScreenSize(ScreenSizeEvent evt)
        {
            setLogoPosition();
            if (myScrollableLayer != null)
                setScrollableLayerPosition(myScrollableLayer.transform.localPosition.x, myScrollableLayer.transform.localPosition.y);
        }

        protected virtual void onUpdateEvent()
        {
            if (myScrollableLayer == null)
                return;
            Vector3 p = myScrollableLayer.transform.localPosition;
            myIsLayerMoved = p != myLastLayerPosition;
            myLastLayerPosition = p;
        }

        private void Update()
        {
            onUpdateEvent();
        }
    }
}
