/*
 * The collapsed strip shown in place of a folded panel: a full-width unfold button, a small button
 * whose hover collider is cleared, and a title. Create names the control with the prefix plus
 * "_Folded", loads its layout, sets the title and stretches the big button to the given width.
 * Pressing the button stores false under the title plus "_Folded" in Preferences and fires an
 * UnfoldedEvent, the counterpart of FoldableComponent's fold button, which uses the same key.
 */
using A;
using UnityEngine;

using ni.animation.mesh;
using ni.dump;
using ni.settings;
using ni.game;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.ui;
using ni.ui.dragdrop;
using ni.utils;
using ni.utils.str;

using ni.exception;
using ni.events;
using ni.collections;
using ni.game.based.ui.minitab;

using Events;
using LevelLayers;

namespace Widgets
{
    public class FoldedPanel : UIWindowBaseObject
    {
        private NIButtonMesh myButton;
        private NIButtonMesh myButtonSmall;
        private TextObjectTMP myLabel;
        private string myType;

        public static FoldedPanel Create(string i_prefix, float i_width)
        {
            FoldedPanel foldedPanel = GameContext.Ui.createAsControl<FoldedPanel>(i_prefix + "_Folded");
            foldedPanel.loadFromFile(myPanelNid);
            foldedPanel.SetTitle(i_prefix);
            foldedPanel.SetWidth(i_width);
            return foldedPanel;
        }

        protected override void onCreated()
        {
            base.onCreated();

            myLabel = getChildByName<TextObjectTMP>("ComponentLabel");

            myButton = getChildByName<NIButtonMesh>("UnfoldingButton");

            // выключить коллайдер для малой кнопки, так как используем кнопку большую на всю ширину
            myButtonSmall = getChildByName<NIButtonMesh>("UnfoldingButtonSmall");
            myButtonSmall.clearHoverCollider();

            myButton.addListener(onFoldedButtonPressed);
        }

        public float GetHeight()
        {
            // The strip's height is the unfold button's bounds height, which
            // FoldableComponent.GetHeight returns while folded.
            return myButton.getBoundsSize().y;
        }

        public void SetWidth(float i_width)
        {
            // The X scale is width divided by the button's bounds width, e.g. bounds 100 and width
            // 300 give scale 3. The small button is centred at width/2 minus half its own width,
            // e.g. 150 - 10 = 140.
            myButton.transform.localScale = PositionHelper.withX(myButton.transform.localScale, i_width / myButton.getBoundsSize().x);
            myButtonSmall.transform.localPosition = PositionHelper.withX(myButtonSmall.transform.localPosition, i_width / 2f - myButtonSmall.getBoundsSize().x / 2f);
        }

        public void SetTitle(string i_type)
        {
            myLabel.setTextAsIs(i_type);
            // myType becomes the Preferences key prefix, so the title must equal the owning
            // panel's componentName for unfolding to clear the right key.
            myType = i_type;
        }

        private void onFoldedButtonPressed(NIButtonBaseMesh b)
        {
            Preferences.setBool(myType + "_Folded", false, true);
            GameContext.EventBus.fireEvent<UnfoldedEvent>(new UnfoldedEvent(myType));
        }

        private static readonly Str myPanelNid = Str.create("Data/windows/EditorFoldedComponentPanel");
    }
}
