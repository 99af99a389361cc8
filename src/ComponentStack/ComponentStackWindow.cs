/*
 * Stacks foldable panels from top to bottom inside a window. AddComponent places each panel at the
 * running Y offset, shows it, and lowers the offset by that panel's height, so panels must be
 * added in display order. ClearChildren resets and hides every panel and then empties the list.
 * Rebuild only clears here, and SetAllFolded passes one fold flag to every panel.
 */
using System.Collections.Generic;
using UnityEngine;

using ni.ui;

using Components;

namespace ComponentStack
{
    public class ComponentStackWindow : UIWindowBase
    {
        protected float currentY;

        protected readonly List<FoldableComponent> children = new List<FoldableComponent>();

        public virtual void Rebuild()
        {
            ClearChildren();
        }

        public virtual void ClearChildren()
        {
            foreach (FoldableComponent child in children)
            {
                child.reset();
                child.setActive(false);
            }
            children.Clear();
        }

        public void AddComponent(FoldableComponent component)
        {
            // Each later panel gets a slightly larger z: the first is at -0.1, the second at
            // -0.09, the third at -0.08.
            component.transform.localPosition = new Vector3(0f, currentY, -0.1f + children.Count * 0.01f);
            children.Add(component);
            component.setActive(true);
            currentY -= component.GetHeight();
        }

        public virtual void SetAllFolded(bool folded = true)
        {
            foreach (FoldableComponent child in children)
            {
                child.SetFolded(folded);
            }
        }
    }
}
