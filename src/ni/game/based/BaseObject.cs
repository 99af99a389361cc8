using System;
using System.Collections.Generic;
using UnityEngine;

using A;
using App.Locking;
using ni.animation.mesh;
using ni.events;
using ni.ui.dragdrop;
using ni.utils.str;

namespace ni.game.based
{
    /// <summary>
    /// Scene object of the framework: children, a box collider for the mouse, click, hover and
    /// drag listeners (dispatched by WindowManager), destroy hooks and drawing settings.
    /// </summary>
    public class BaseObject : MonoBehaviour
    {
        /// <summary>Objects that have a collider; WindowManager hit-tests these.</summary>
        internal static readonly List<BaseObject> ourCollidables = new List<BaseObject>();

        public RendererHolder rendererHolder = new RendererHolder();
        public PartTypeEnum PartType = PartTypeEnum.normal;
        public bool Visible = true;

        protected BaseObject myCalcVars;

        private TransformData myTransformData;
        private BoxCollider myCollider;
        private Vector2 mySize;
        private bool myAlive = true;
        private ActionCallback myLBClickListener;
        internal bool myDDEnabled;
        internal ActionCallback myDragStart;
        internal DragDropHelper.DragDelegate myDrag;
        internal ActionCallback myDrop;
        private readonly List<ActionCallback> myHoverEnter = new List<ActionCallback>();
        private readonly List<ActionCallback> myHoverLeave = new List<ActionCallback>();
        private readonly List<HookHandler> myDestroyHandlers = new List<HookHandler>();

        public static T createObject<T>() where T : BaseObject
        {
            return createObject<T>(null, false);
        }

        /// <summary>
        /// i_parent (a BaseObject or null) receives the new object as a child. Nothing unloads
        /// scene objects behind the code's back here, so i_persistent needs no extra work.
        /// </summary>
        public static T createObject<T>(object i_parent, bool i_persistent) where T : BaseObject
        {
            T obj = create<T>(typeof(T).Name);
            BaseObject parent = i_parent as BaseObject;
            if (parent != null)
            {
                parent.addChild(obj);
            }
            obj.onCreated();
            return obj;
        }

        /// <summary>Makes the object without calling onCreated (layouts call it after the children exist).</summary>
        internal static T create<T>(string i_name) where T : BaseObject
        {
            return (T) create(typeof(T), i_name);
        }

        internal static BaseObject create(Type i_type, string i_name)
        {
            return (BaseObject) new GameObject(i_name).AddComponent(i_type);
        }

        /// <summary>A new child named i_name at the local position pos, its onCreated run.</summary>
        internal T createChild<T>(string i_name, Vector3 pos) where T : BaseObject
        {
            T child = create<T>(i_name);
            addChild(child, pos);
            child.notifyCreated();
            return child;
        }

        internal void notifyCreated()
        {
            onCreated();
        }

        protected virtual void onCreated()
        {
        }

        public TransformData TransformDataComponent
        {
            get
            {
                if (myTransformData == null)
                {
                    myTransformData = new TransformData(transform);
                }
                return myTransformData;
            }
        }

        // ------------------------------ children ------------------------------

        public void addChild(BaseObject child)
        {
            child.transform.SetParent(transform, false);
        }

        public void addChild(BaseObject child, Vector3 pos)
        {
            addChild(child);
            child.transform.localPosition = pos;
        }

        /// <summary>i_keepZ keeps the child's own local z instead of pos.z.</summary>
        public void addChild(BaseObject child, Vector3 pos, bool i_keepZ)
        {
            addChild(child, i_keepZ ? new Vector3(pos.x, pos.y, child.transform.localPosition.z) : pos);
        }

        /// <summary>First descendant (active or not) with that name and type, or null.</summary>
        public T getChildByName<T>(string i_name) where T : Component
        {
            foreach (T c in GetComponentsInChildren<T>(true))
            {
                if (c.name == i_name && c.gameObject != gameObject)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>Calls fn on each direct child of type T until it returns false.</summary>
        public void forEachChildren<T>(Func<T, bool> fn, bool includeInactive) where T : Component
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                T c = transform.GetChild(i).GetComponent<T>();
                if (c != null && (includeInactive || c.gameObject.activeSelf) && !fn(c))
                {
                    return;
                }
            }
        }

        // ------------------------------ size and collider ------------------------------

        /// <summary>Local size of the object (layout w/h); unset means the unit square of placeholder art.</summary>
        public void setSize(float w, float h)
        {
            mySize = new Vector2(w, h);
            if (myCollider != null)
            {
                myCollider.size = new Vector3(w, h, 0f);
            }
        }

        protected Vector2 getLocalSize()
        {
            return mySize.x > 0f || mySize.y > 0f ? mySize : Vector2.one;
        }

        /// <summary>World size: the local size times the world scale.</summary>
        public virtual Vector3 getBoundsSize()
        {
            Vector2 s = getLocalSize();
            Vector3 scale = transform.lossyScale;
            return new Vector3(Mathf.Abs(s.x * scale.x), Mathf.Abs(s.y * scale.y), 0f);
        }

        public void addCollider(object arg)
        {
            if (myCollider == null)
            {
                myCollider = gameObject.AddComponent<BoxCollider>();
                ourCollidables.Add(this);
            }
            Vector2 s = getLocalSize();
            myCollider.size = new Vector3(s.x, s.y, 0f);
            myCollider.enabled = true;
        }

        public void removeCollider()
        {
            if (myCollider == null) return;
            Destroy(myCollider);
            myCollider = null;
            ourCollidables.Remove(this);
        }

        public Collider getHoverCollider()
        {
            return myCollider;
        }

        // ------------------------------ mouse ------------------------------

        public void setLBClickListener(ActionCallback cb)
        {
            myLBClickListener = cb;
        }

        /// <summary>Left click on this object (called by WindowManager); controls extend it.</summary>
        public virtual void onLBClick()
        {
            if (myLBClickListener != null)
            {
                myLBClickListener();
            }
        }

        public void setDDListeners(ActionCallback onStart, DragDropHelper.DragDelegate onDrag, ActionCallback onDrop)
        {
            myDragStart = onStart;
            myDrag = onDrag;
            myDrop = onDrop;
        }

        public void enableDD(bool enabled)
        {
            myDDEnabled = enabled;
        }

        public void addOnHoverEnterDelegate(ActionCallback cb)
        {
            myHoverEnter.Add(cb);
        }

        public void addOnHoverLeaveDelegate(ActionCallback cb)
        {
            myHoverLeave.Add(cb);
        }

        public void clearOnHoverEnterDelegate()
        {
            myHoverEnter.Clear();
        }

        internal void onHover(bool enter)
        {
            foreach (ActionCallback cb in (enter ? myHoverEnter : myHoverLeave).ToArray())
            {
                if (cb != null) cb();
            }
        }

        // ------------------------------ state ------------------------------

        public void setActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public bool isActive()
        {
            return gameObject.activeSelf;
        }

        public bool isActiveDeeply()
        {
            return myAlive && gameObject.activeInHierarchy;
        }

        public virtual Str getName()
        {
            return Str.create(name);
        }

        /// <summary>Back to the created pose.</summary>
        public virtual void reset()
        {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
        }

        public static bool isTechPartType(PartTypeEnum t)
        {
            return t != PartTypeEnum.normal;
        }

        public void setCalcVars(BaseObject vars)
        {
            myCalcVars = vars;
        }

        /// <summary>Stand-in: gizmos are drawing, and nothing is drawn.</summary>
        public void drawGizmos(Color c)
        {
        }

        /// <summary>Registers on GameContext.EventBus until this object is destroyed.</summary>
        public void listenEvents<T>(Action<T> handler) where T : AbstractEvent
        {
            IListenerHolder holder = GameContext.EventBus.registerListener<T>(handler);
            addDestroyHandler(holder.unlisten);
        }

        // ------------------------------ destroy ------------------------------

        public void addDestroyHandler(HookHandler handler, object arg = null)
        {
            myDestroyHandlers.Add(handler);
        }

        public bool isAlive()
        {
            return myAlive;
        }

        /// <summary>Runs the destroy handlers of this object and its children, then removes them.</summary>
        public void destroy()
        {
            if (!myAlive) return;
            foreach (BaseObject o in GetComponentsInChildren<BaseObject>(true))
            {
                o.release();
            }
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            release();
        }

        private void release()
        {
            if (!myAlive) return;
            myAlive = false;
            ourCollidables.Remove(this);
            foreach (HookHandler handler in myDestroyHandlers.ToArray())
            {
                handler();
            }
            myDestroyHandlers.Clear();
        }
    }
}
