using UnityEngine;

using ni.game.based;
using ni.game.based.text;

namespace ni.ui
{
    /// <summary>
    /// Number between 0 and a maximum, stepped by 1 with its child buttons whose names end in
    /// "Up" and "Down" (made when the layout has none). A child text shows the value.
    /// </summary>
    public class NISpinControl : BaseObject
    {
        private float myValue;
        private float myMaxValue = float.MaxValue;
        private FloatDelegate myOnValueChange;

        protected override void onCreated()
        {
            findOrCreateButton("Up", 0.4f).addListener(b => setValue(myValue + 1f, true));
            findOrCreateButton("Down", -0.4f).addListener(b => setValue(myValue - 1f, true));
            showValue();
        }

        private NIButtonBase findOrCreateButton(string suffix, float x)
        {
            foreach (NIButtonBase b in GetComponentsInChildren<NIButtonBase>(true))
            {
                if (b.name.EndsWith(suffix)) return b;
            }
            NIButton button = createChild<NIButton>(name + "_" + suffix, new Vector3(x, 0f, -0.01f));
            button.setSize(0.3f, 0.3f);
            button.addCollider(null);
            return button;
        }

        /// <summary>i_clamp also brings the current value within the new maximum (without notifying).</summary>
        public void setMaxValue(float v, bool i_clamp)
        {
            myMaxValue = v;
            if (i_clamp && myValue > v)
            {
                setValue(v, false);
            }
        }

        public void setOnValueChangeDelegate(FloatDelegate d)
        {
            myOnValueChange = d;
        }

        /// <summary>notify reports the new value only when it differs from the one before.</summary>
        public void setValue(float v, bool notify)
        {
            float old = myValue;
            myValue = Mathf.Clamp(v, 0f, myMaxValue);
            showValue();
            if (notify && myOnValueChange != null && myValue != old)
            {
                myOnValueChange(myValue);
            }
        }

        public float getValue()
        {
            return myValue;
        }

        private void showValue()
        {
            TextObjectTMP.getOrCreate(this, name + "_Value").setTextAsIs(myValue.ToString());
        }
    }
}
