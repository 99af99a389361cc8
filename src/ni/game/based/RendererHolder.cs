// Stand-in for drawing: keeps the colour, alpha, texture, tint and shader settings of an object; nothing is drawn.
using UnityEngine;

namespace ni.game.based
{
    public class RendererHolder
    {
        private Color myColor = Color.white;
        private Texture myTexture;
        private Vector2 myTiling = Vector2.one;
        /// <summary>Hue, saturation, brightness (alpha comes from the colour).</summary>
        private Vector3 myHSB = new Vector3(0f, 1f, 1f);
        /// <summary>Red, green, blue tint and tint amount.</summary>
        private Vector4 myRGBT = Vector4.zero;

        public bool IsBlending;

        public void setAlpha(float a)
        {
            myColor.a = a;
        }

        public void setColor(Color c)
        {
            myColor = c;
        }

        public Color getColor()
        {
            return myColor;
        }

        public void setTexture(Texture t)
        {
            myTexture = t;
        }


        public void tiling(float x, float y)
        {
            myTiling = new Vector2(x, y);
        }


        public void setHSB(float h, float s, float b)
        {
            myHSB = new Vector3(h, s, b);
        }

        public void setRGBT(Vector4 rgbt)
        {
            myRGBT = rgbt;
        }

        public Vector4 getHSBA()
        {
            return new Vector4(myHSB.x, myHSB.y, myHSB.z, myColor.a);
        }

        public Vector4 getRGBT()
        {
            return myRGBT;
        }

        /// <summary>Pushes the settings to the shader; there is no shader in the stand-in.</summary>
        public void updateShader()
        {
        }
    }
}
