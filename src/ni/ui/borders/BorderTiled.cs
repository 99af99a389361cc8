// Stand-in for drawing: the tiled border keeps its texture; the radii only shape the drawing, and nothing is drawn.
using UnityEngine;

using ni.game.based;

namespace ni.ui.borders
{
    /// <summary>Frame tiled with a texture around the level, shown while editing.</summary>
    public class BorderTiled : BaseObject
    {
        public void initialize(Texture t, float radius, float parallaxRadius)
        {
            rendererHolder.setTexture(t);
        }

        public void show()
        {
            setActive(true);
        }

        public void hide()
        {
            setActive(false);
        }
    }
}
