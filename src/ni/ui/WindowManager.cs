using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using A;
using ni.game.based;
using ni.utils.str;

namespace ni.ui
{
    /// <summary>
    /// Opens windows and controls, and each frame turns Input into key events, shortcuts and
    /// mouse clicks, hovers and drags on the BaseObject under the mouse.
    /// </summary>
    public class WindowManager : InputState
    {
        private static readonly KeyCode[] ourKeys = ((KeyCode[]) Enum.GetValues(typeof(KeyCode))).Distinct().ToArray();

        /// <summary>Mouse travel (world units) from press to release beyond which a release is not a click.</summary>
        private const float ClickSlop = 0.01f;

        private readonly Dictionary<string, BaseObject> mySystemWindows = new Dictionary<string, BaseObject>();
        private BaseObject myHovered;
        private BaseObject myPressed;
        private int myPressedButton = -1;
        private Vector3 myPressPoint;
        private Vector3 myLastPoint;
        private Vector3 myGrabOffset;
        private bool myDragging;
        private int myScreenWidth = Screen.width;
        private int myScreenHeight = Screen.height;

        /// <summary>The mouse position in screen pixels (callers turn it into a world point with the camera).</summary>
        public static Vector3 getMousePoint()
        {
            return Input.mousePosition;
        }

        /// <summary>Fog behind the window is drawing, so this opens the window as openWindow does.</summary>
        public T openWindowWithFog<T>(Str path, WindowType type, object arg) where T : BaseObject
        {
            return openWindow<T>(path, type);
        }

        /// <summary>
        /// Makes a T window, builds its children from the layout at path, then runs onCreated.
        /// A System window opened over others takes the clicks on its area, and while one is
        /// open from path, that one is given again.
        /// </summary>
        public T openWindow<T>(Str path, WindowType type) where T : BaseObject
        {
            BaseObject open;
            if (type == WindowType.System && mySystemWindows.TryGetValue(path.String, out open) && open.isAlive())
            {
                return (T) open;
            }
            T window = createWindow<T>(type);
            UIWindowBaseObject ui = window as UIWindowBaseObject;
            if (ui != null)
            {
                ui.loadFromFile(path);
                if (type == WindowType.System)
                {
                    mySystemWindows[path.String] = ui;
                    ui.setSize(ui.getWindowSize().x, ui.getWindowSize().y);
                    ui.addCollider(null);
                }
            }
            else
            {
                UIWindowBaseObject.buildLayout(window, path);
                window.notifyCreated();
            }
            return window;
        }

        /// <summary>An empty window placed on its layer; its onCreated is left to the caller.</summary>
        public T createWindow<T>(WindowType type) where T : BaseObject
        {
            T window = BaseObject.create<T>(typeof(T).Name);
            window.transform.position = new Vector3(0f, 0f, -500f - 100f * (int) type);
            return window;
        }

        /// <summary>A control named name; a UIWindowBaseObject runs onCreated when its layout is loaded.</summary>
        public T createAsControl<T>(string name) where T : BaseObject
        {
            T control = BaseObject.create<T>(name);
            if (!(control is UIWindowBaseObject))
            {
                control.notifyCreated();
            }
            return control;
        }

        /// <summary>Called by the boot each frame.</summary>
        public void update()
        {
            if (Screen.width != myScreenWidth || Screen.height != myScreenHeight)
            {
                myScreenWidth = Screen.width;
                myScreenHeight = Screen.height;
                GameContext.EventBus.fireEvent(new ScreenSizeEvent());
            }

            foreach (KeyCode k in ourKeys)
            {
                if (!Input.GetKeyDown(k)) continue;
                if (TextField.ourFocused != null)
                {
                    TextField.ourFocused.type(k, isAnyShiftPressed());
                }
                else
                {
                    GameContext.EventBus.fireEvent(new KeyDownEvent(k));
                }
            }
            GameContext.Shortcuts.update();

            updateMouse();
        }

        private void updateMouse()
        {
            Vector3 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            BaseObject hit = pick(point);

            if (myHovered != null && !myHovered.isAlive())
            {
                myHovered = null;
            }
            if (hit != myHovered)
            {
                BaseObject left = myHovered;
                myHovered = hit;
                if (left != null) left.onHover(false);
                if (hit != null) hit.onHover(true);
            }

            for (int b = 0; b < 2 && myPressedButton < 0; b++)
            {
                if (Input.GetMouseButtonDown(b))
                {
                    myPressed = hit;
                    myPressedButton = b;
                    myPressPoint = myLastPoint = point;
                    myGrabOffset = hit != null ? point - hit.transform.position : Vector3.zero;
                    myDragging = false;
                    myRaycastHitsEmpty = hit == null;
                    if (TextField.ourFocused != null && hit != TextField.ourFocused)
                    {
                        TextField.ourFocused.focus(false);
                    }
                }
            }
            if (myPressedButton < 0) return;

            // The drag delta is the way from the pressed object (at the grab point) to the mouse: it
            // adds up while the object stays put, e.g. while its clones are dragged instead.
            bool dragging = myPressedButton == 0 && myPressed != null && myPressed.isAlive() && myPressed.myDDEnabled && point != myLastPoint;
            if (dragging)
            {
                Vector3 delta = point - myPressed.transform.position - myGrabOffset;
                delta.z = 0f;
                if (!myDragging)
                {
                    myDragging = true;
                    if (myPressed.myDragStart != null) myPressed.myDragStart();
                }
                if (myPressed.myDrag != null) myPressed.myDrag(delta);
            }
            myLastPoint = point;

            if (Input.GetMouseButtonUp(myPressedButton))
            {
                BaseObject pressed = myPressed;
                bool left = myPressedButton == 0;
                bool moved = myDragging || Vector2.Distance(new Vector2(point.x, point.y), new Vector2(myPressPoint.x, myPressPoint.y)) > ClickSlop;
                myPressed = null;
                myPressedButton = -1;
                if (myDragging)
                {
                    myDragging = false;
                    if (pressed.isAlive() && pressed.myDrop != null) pressed.myDrop();
                }
                if (!moved)
                {
                    myRaycastHitsEmpty = hit == null;
                    if (left && hit != null && hit == pressed)
                    {
                        hit.onLBClick();
                    }
                    GameContext.EventBus.fireEvent(new MouseClickEvent(left));
                }
            }
        }

        /// <summary>
        /// The active object whose enabled collider contains the point in x and y: one inside
        /// another such object before it (a dot's spot on its entity), else the nearest (smallest z, then deepest).
        /// </summary>
        internal BaseObject pick(Vector3 point)
        {
            if (SuppressColliders) return null;
            BaseObject best = null;
            float bestZ = 0f;
            int bestDepth = 0;
            foreach (BaseObject o in BaseObject.ourCollidables)
            {
                Collider c = o.getHoverCollider();
                if (c == null || !c.enabled || !o.isActiveDeeply()) continue;
                Bounds b = c.bounds;
                if (point.x < b.min.x || point.x > b.max.x || point.y < b.min.y || point.y > b.max.y) continue;
                float z = o.transform.position.z;
                int depth = 0;
                for (Transform t = o.transform.parent; t != null; t = t.parent) depth++;
                if (best == null || isInside(o, best) || !isInside(best, o) && (z < bestZ || z == bestZ && depth > bestDepth))
                {
                    best = o;
                    bestZ = z;
                    bestDepth = depth;
                }
            }
            return best;
        }

        private static bool isInside(BaseObject inner, BaseObject outer)
        {
            for (Transform t = inner.transform.parent; t != null; t = t.parent)
            {
                if (t == outer.transform) return true;
            }
            return false;
        }
    }
}
