using UnityEngine;

using App.Locking;

namespace ni.game.based
{
    /// <summary>
    /// Editor marker for a dot or a spot entity: a square of the given size with a frame (its
    /// state, shown as a colour) or a custom colour, clickable and draggable.
    /// </summary>
    public class Spot : BaseObject
    {
        public ActionCallback myClickDelegate;

        private float mySize = 0.1f;
        private bool myClickable = true;
        private int myType;

        /// <summary>Colour of each frame of the spot art: 0 default, 3 marked, 4 disabled.</summary>
        private static readonly Color[] ourFrameColors = { Color.green, Color.white, Color.white, Color.yellow, Color.grey };

        protected override void onCreated()
        {
            base.onCreated();
            setLBClickListener(onClicked);
        }

        /// <summary>i_clickable false makes a passive marker (the selector), which gets no collider.</summary>
        public void setup(float i_size, bool i_clickable)
        {
            mySize = i_size;
            myClickable = i_clickable;
        }

        public void setType(int i_type)
        {
            myType = i_type;
            setFrame(i_type);
        }

        public int getType()
        {
            return myType;
        }

        public void setFrame(int i_frame)
        {
            Color color = ourFrameColors[Mathf.Clamp(i_frame, 0, ourFrameColors.Length - 1)];
            color.a = rendererHolder.getColor().a;
            rendererHolder.setColor(color);
            rendererHolder.updateShader();
        }

        /// <summary>i_hex is "RRGGBB" (the DotColor_ preference).</summary>
        public void setCustomColor(string i_hex)
        {
            rendererHolder.setColor(StringUtils.fromHex(i_hex));
            rendererHolder.updateShader();
        }

        public void addCollider()
        {
            if (! myClickable) return;
            addCollider(null);
            BoxCollider box = getHoverCollider() as BoxCollider;
            if (box != null)
            {
                box.size = new Vector3(mySize, mySize, 0.01f);
            }
        }

        private void onClicked()
        {
            if (myClickDelegate != null)
            {
                myClickDelegate();
            }
        }
    }
}
