namespace ni.game.based
{
    /// <summary>
    /// Root object of the level that is playing; its entities' objects are its children.
    /// </summary>
    public class LevelObject : BaseObject
    {
        private static LevelObject ourCurrent;

        private int myLevelNum;
        private BaseObject myGridgroundLayer;

        public static LevelObject getLevelObject()
        {
            return ourCurrent;
        }

        internal static void setLevelObject(LevelObject levelObject)
        {
            ourCurrent = levelObject;
        }

        public int getLevelNum()
        {
            return myLevelNum;
        }

        public void setLevelNum(int levelNum)
        {
            myLevelNum = levelNum;
        }

        /// <summary>
        /// Ground layer of the level, created on first use at the level origin.
        /// </summary>
        public BaseObject GridgroundLayer
        {
            get
            {
                if (myGridgroundLayer == null)
                {
                    myGridgroundLayer = createObject<BaseObject>();
                    myGridgroundLayer.name = "GridgroundLayer";
                    addChild(myGridgroundLayer, UnityEngine.Vector3.zero, false);
                }
                return myGridgroundLayer;
            }
        }
    }
}
