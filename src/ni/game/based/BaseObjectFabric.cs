using A;
using ni.ui;
using ni.utils.str;

namespace ni.game.based
{
    /// <summary>Makes objects of type T, optionally built from a layout file.</summary>
    public class BaseObjectFabric<T> where T : BaseObject
    {
        private readonly bool myKeepAlive;
        private readonly bool myActive;

        /// <summary>i_keepAlive: kept across level reloads (GameContext.keepAlive); i_active: made active.</summary>
        public BaseObjectFabric(bool i_keepAlive, bool i_active)
        {
            myKeepAlive = i_keepAlive;
            myActive = i_active;
        }

        /// <summary>With a layout path the children come from that layout before onCreated runs.</summary>
        public T create(Str layoutPath = null)
        {
            T obj = BaseObject.create<T>(typeof(T).Name);
            if (layoutPath != null)
            {
                UIWindowBaseObject.buildLayout(obj, layoutPath);
            }
            obj.notifyCreated();
            if (myKeepAlive)
            {
                GameContext.keepAlive(obj);
            }
            obj.setActive(myActive);
            return obj;
        }
    }
}
