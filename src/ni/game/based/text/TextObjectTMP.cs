// Stand-in for text measuring: a fixed width per character and height per line; nothing is drawn.
using System;
using UnityEngine;

using A;
using ni.utils.str;

namespace ni.game.based.text
{
    public class TextObjectTMP : BaseObject
    {
        public const float CharWidth = 0.2f;
        public const float LineHeight = 0.4f;

        private string myText = string.Empty;

        public void setTextAsIs(string text)
        {
            myText = text ?? string.Empty;
        }

        /// <summary>A "%key%" text is looked up in the localisation; other texts are shown as they are.</summary>
        public void setText(string text)
        {
            if (text != null && text.Length > 1 && text.StartsWith("%") && text.EndsWith("%"))
            {
                text = GameContext.localization.getString(Str.create(text));
            }
            setTextAsIs(text);
        }

        public string getText()
        {
            return myText;
        }

        public float getTextWidth()
        {
            int longest = 0;
            foreach (string line in myText.Split('\n'))
            {
                longest = Math.Max(longest, line.Length);
            }
            return longest * CharWidth * Mathf.Abs(transform.lossyScale.x);
        }

        public float getTextHeight()
        {
            return myText.Split('\n').Length * LineHeight * Mathf.Abs(transform.lossyScale.y);
        }

        /// <summary>The direct child text named i_name of owner, made when missing (labels of buttons and windows).</summary>
        public static TextObjectTMP getOrCreate(BaseObject owner, string i_name)
        {
            Transform t = owner.transform.Find(i_name);
            TextObjectTMP text = t != null ? t.GetComponent<TextObjectTMP>() : null;
            if (text == null)
            {
                text = owner.createChild<TextObjectTMP>(i_name, new Vector3(0f, 0f, -0.01f));
            }
            return text;
        }
    }
}
