/*
 * Builds a tree of BaseObjects from a JSON layout. loadFromFile and WindowManager both go through
 * buildLayout, which reads and parses the file and then hands the root to buildChildren.
 * buildChildren walks the "children" array recursively and makes each item through findType, whose
 * cached map from type name to type is shared by every call. Each child's whole subtree is built
 * before that child's notifyCreated, and the root's notifyCreated comes last.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using ni.game.based;
using ni.game.based.text;
using ni.serialization;
using ni.utils.str;

namespace ni.ui
{
    /// <summary>
    /// Window or panel built from a layout file (JSON under Common/): its children are made by
    /// type name and named as in the layout. onCreated runs after the layout is loaded.
    /// </summary>
    public class UIWindowBaseObject : BaseObject
    {
        /// <summary>
        /// Filled once, on the first findType call, and kept for the life of the process.
        /// </summary>
        private static Dictionary<string, Type> ourTypes;

        /// <summary>
        /// Set by loadFromFile from the file's w and h. For a window nested in another layout,
        /// buildChildren sets it from the item's w and h instead, which are 0 when absent.
        /// </summary>
        private Vector2 myWindowSize;

        public void loadFromFile(Str path)
        {
            // The size is stored before notifyCreated, so code run from there already sees it
            // through getWindowSize.
            myWindowSize = buildLayout(this, path);
            notifyCreated();
        }

        public Vector2 getWindowSize()
        {
            return myWindowSize;
        }

        /// <summary>Adds the children of the layout at path to root; returns the layout's w, h.</summary>
        public static Vector2 buildLayout(BaseObject root, Str path)
        {
            string text = ResourceLoader.loadText(path.String);
            // A missing file (null text) and a failed parse both lead to the error below, and no
            // children are added.
            JsonSerializer json = text == null ? null : JsonSerializer.parse(text);
            if (json == null)
            {
                Debug.LogError("Layout not found: " + path);
                return Vector2.zero;
            }
            buildChildren(root, json);
            // A missing w or h reads as 0, so a layout without them gives Vector2.zero just as a
            // missing file does.
            return new Vector2(json.getFloat("w", 0f), json.getFloat("h", 0f));
        }

        private static void buildChildren(BaseObject parent, JsonSerializer json)
        {
            JsonSerializer.Array children = json.getArray("children");
            // An item with no "children" array is a leaf, and the loop does not run.
            for (int i = 0; children != null && i < children.size(); i++)
            {
                JsonSerializer item = children.getItem(i);
                // A missing type gives BaseObject, and findType also falls back to BaseObject for
                // unknown names; a missing name gives an empty name.
                BaseObject child = create(findType(item.getString("type", "BaseObject")), item.getString("name", string.Empty));
                parent.addChild(child, new Vector3(item.getFloat("x", 0f), item.getFloat("y", 0f), item.getFloat("z", 0f)));
                float w = item.getFloat("w", 0f);
                float h = item.getFloat("h", 0f);
                // Only items with both sizes positive get a size and a collider; for example, w
                // 120 with h 0 gets neither.
                if (w > 0f && h > 0f)
                {
                    child.setSize(w, h);
                    child.addCollider(null);
                }
                MeshAnimatorObject meshObject = child as MeshAnimatorObject;
                if (meshObject != null && item.has("mesh"))
                {
                    meshObject.setMesh(item.getStr("mesh"));
                }
                NIButtonBaseMesh meshButton = child as NIButtonBaseMesh;
                if (meshButton != null)
                {
                    meshButton.BUTTON_ACTION = item.getString("action", string.Empty);
                }
                if (item.has("text"))
                {
                    // When the child is not itself a TextObjectTMP, the text goes to a sub-object
                    // named "Label", made only if it does not exist yet.
                    TextObjectTMP label = child as TextObjectTMP ?? TextObjectTMP.getOrCreate(child, "Label");
                    label.setText(item.getString("text", string.Empty));
                }
                // Recursion comes before the nested window's size and notifyCreated, so both see a
                // finished subtree.
                buildChildren(child, item);
                UIWindowBaseObject window = child as UIWindowBaseObject;
                if (window != null)
                {
                    window.myWindowSize = new Vector2(w, h);
                }
                child.notifyCreated();
                // Items are active unless "active" is false, and they are switched off only after
                // notifyCreated has run.
                if (!item.getBool("active", true))
                {
                    child.setActive(false);
                }
            }
        }

        /// <summary>A BaseObject class of the project by its short name (BaseObject when unknown).</summary>
        private static Type findType(string name)
        {
            if (ourTypes == null)
            {
                ourTypes = new Dictionary<string, Type>();
                foreach (Type t in typeof(BaseObject).Assembly.GetTypes())
                {
                    // With two types of the same short name, only the first one GetTypes yields is
                    // kept.
                    if (typeof(BaseObject).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !ourTypes.ContainsKey(t.Name))
                    {
                        ourTypes.Add(t.Name, t);
                    }
                }
            }
            Type type;
            if (ourTypes.TryGetValue(name, out type)) return type;
            Debug.LogWarning("Unknown layout type " + name);
            return typeof(BaseObject);
        }
    }
}
