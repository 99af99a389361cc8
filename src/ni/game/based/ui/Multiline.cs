/*
 * Extra widths and heights are stored per part index. applyModifications records the layout size
 * on its first call. From then on it sets the size to that base plus the sum of every stored
 * extra.
 */
using System.Collections.Generic;

namespace ni.game.based.ui
{
    /// <summary>
    /// Stretchable panel: its size is the layout size plus the extra width and height of the
    /// stretched parts, applied by applyModifications.
    /// </summary>
    public class Multiline : BaseObject
    {
        private readonly Dictionary<int, float> myPartWidths = new Dictionary<int, float>();
        private readonly Dictionary<int, float> myPartHeights = new Dictionary<int, float>();
        private bool myHasBaseSize;
        private float myBaseWidth;
        private float myBaseHeight;

        public void setPartWidth(int part, float w)
        {
            // Setting the same part again replaces its extra; it does not add to it.
            myPartWidths[part] = w;
        }

        public void setPartHeight(int part, float h)
        {
            myPartHeights[part] = h;
        }

        public void applyModifications()
        {
            // The base is captured once, so repeated calls do not pile extras on top of earlier
            // ones. With base width 2 and extras 0.5 and 0.3, every call gives 2.8.
            if (!myHasBaseSize)
            {
                myHasBaseSize = true;
                myBaseWidth = getLocalSize().x;
                myBaseHeight = getLocalSize().y;
            }
            float width = myBaseWidth;
            float height = myBaseHeight;
            foreach (float w in myPartWidths.Values) width += w;
            foreach (float h in myPartHeights.Values) height += h;
            setSize(width, height);
        }

        public float getWindowWidth()
        {
            // The current local width, with any applied extras included.
            return getLocalSize().x;
        }
    }
}
