/*
 * Tutorial box that shows a face icon and, when there is text, a tilted popup with that text above
 * it that scales in.
 */
using A;
using ni.events;
using ni.game.based;
using ni.game.tutorial;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using Object = UnityEngine.Object;

namespace dracula.ui
{
    public class FaceTutorialBox : BaseTutorialWindow
    {
        private static readonly Str str_DataWindows_FaceTutorialPopup = Str.create("Data/Windows/FaceTutorialPopup");

        protected override BaseObject getContent()
        {
            MeshAnimatorObject result = createObject<MeshAnimatorObject>();

            result.setMesh(Str.create("gamemapava0"));
            result.name = "Face";
            
            return result;
        }

        /// <summary>
        /// Replaces the base setup: onSetup first, then the face from getContent, then the optional
        /// popup, and setBoxPosition last.
        /// </summary>
        public override void setup(BaseObject tooltipOwner)
        {
            onSetup(tooltipOwner);
            BaseObject face = getContent();
            
            addChild(face);

            if (!string.IsNullOrEmpty(myText))
            {
                // The popup is tilted 10 degrees, given a custom z offset of 10 and placed above
                // the face by 0.7 plus its own height; its scale tween is destroyed together with
                // it.
                FaceTutorialPopup popup = GameContext.Ui.openWindow<FaceTutorialPopup>(str_DataWindows_FaceTutorialPopup, WindowType.Tooltip);

                popup.transform.localRotation = Quaternion.Euler(0,0,10);

                popup.TransformDataComponent.useCustomZOffset = true;
                popup.TransformDataComponent.setZOffset(10);
                
                popup.setText(myText);
                
                face.addChild(popup, new Vector3(0, 0.7f + popup.getSize().y, -0.1f));

                Tween tween = TweenFactory.createScaleTo(popup, false, 0.5f);
                TweenRunner.run(tween);
                
                popup.addDestroyHandler(delegate
                {
                    tween.destroy();
                });
            }

            setBoxPosition();
        }
    }
}
