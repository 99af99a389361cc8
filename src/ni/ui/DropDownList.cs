using System.Collections.Generic;
using UnityEngine;

using App.Locking;
using ni.game.based;
using ni.game.based.text;
using ni.utils.str;

namespace ni.ui
{
    /// <summary>
    /// List of texts; the chosen one is shown in a child text. A click on the list opens or closes it;
    /// while open, each item is a child button named "&lt;list name&gt;_Item&lt;i&gt;" that selects it.
    /// </summary>
    public class DropDownList : BaseObject
    {
        private const float ItemWidth = 3f;
        private const float ItemHeight = 0.3f;

        private readonly List<Str> myItems = new List<Str>();
        private readonly List<NIButton> myButtons = new List<NIButton>();
        private int mySelected = -1;
        private ActionCallback myOnSelectItem;
        private bool myOpen;

        /// <summary>Replaces the items; the selection is kept when it is still in range.</summary>
        public void initialize(List<Str> items)
        {
            foreach (NIButton b in myButtons)
            {
                b.destroy();
            }
            myButtons.Clear();
            myItems.Clear();
            myItems.AddRange(items);
            for (int i = 0; i < items.Count; i++)
            {
                int index = i;
                NIButton button = createChild<NIButton>(name + "_Item" + i, new Vector3(0f, -(i + 1) * ItemHeight, -0.01f));
                button.setSize(ItemWidth, ItemHeight);
                button.addCollider(null);
                TextObjectTMP.getOrCreate(button, "Label").setTextAsIs(items[i].String);
                button.addListener(b =>
                {
                    setOpen(false);
                    if (index == mySelected) return;
                    setSelectedItemIndex(index);
                    if (myOnSelectItem != null)
                    {
                        myOnSelectItem();
                    }
                });
                button.setActive(myOpen);
                myButtons.Add(button);
            }
            if (mySelected >= myItems.Count)
            {
                mySelected = -1;
            }
            showSelected();
        }

        public override void onLBClick()
        {
            base.onLBClick();
            setOpen(!myOpen);
        }

        private void setOpen(bool open)
        {
            myOpen = open;
            foreach (NIButton b in myButtons)
            {
                b.setActive(open);
            }
        }

        public int getSelectedItemIndex()
        {
            return mySelected;
        }

        /// <summary>Shows item i as chosen; only a click on another item calls the select delegate.</summary>
        public void setSelectedItemIndex(int i)
        {
            if (i == mySelected) return;
            mySelected = i;
            showSelected();
        }

        public void setOnSelectItemDelegate(ActionCallback d)
        {
            myOnSelectItem = d;
        }

        private void showSelected()
        {
            bool valid = mySelected >= 0 && mySelected < myItems.Count;
            TextObjectTMP.getOrCreate(this, name + "_Selected").setTextAsIs(valid ? myItems[mySelected].String : string.Empty);
        }
    }
}
