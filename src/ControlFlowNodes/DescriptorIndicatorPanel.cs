/*
 * Shows three coloured indicators telling whether game-object descriptors exist for the single
 * selected entity. One is keyed by object name, sequence and direction, one by name and sequence,
 * and one by name alone. onCreated loads the panel window and finds the three indicators by name,
 * and Refresh then does one lookup per indicator. A found descriptor paints its indicator green
 * with a white-pixel texture and makes it clickable, opening the descriptor's text file under the
 * application's data folder. A missing descriptor paints it red and removes its collider.
 */
using A;
using System;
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

using Components;
using LevelLayers;

namespace ControlFlowNodes
{
    public class DescriptorIndicatorPanel : FoldableComponent
    {
        private static readonly Str myPanelNid = Str.create("Data/Windows/EditorDescriptorIndicatorPanel");

        private MeshAnimatorObject myNameIndicator;
        private MeshAnimatorObject mySequenceIndicator;
        private MeshAnimatorObject myObjectNameIndicator;

        private static readonly Str myWhiteTexture = Str.create("Textures/utils/WhitePixel");

        protected override void onCreated()
        {
            windowObject = GameContext.Ui.createAsControl<UIWindowBaseObject>("DescriptorIndicatorPanel");
            windowObject.loadFromFile(myPanelNid);

            addChild(windowObject);

            myNameIndicator = getChildByName<MeshAnimatorObject>("DescriptorIndicatorName");
            mySequenceIndicator = getChildByName<MeshAnimatorObject>("DescriptorIndicatorSequence");
            myObjectNameIndicator = getChildByName<MeshAnimatorObject>("DescriptorIndicatorObjName");
        }

        public void Refresh()
        {
            EntityBase myGO = SelectionSet.GetSingle();
            // The indicators keep their previous colours when there is not exactly one selected
            // entity, or when it has no AnimationComponent.
            if (myGO == null) return;

            AnimationComponent controller = myGO.getComponent<AnimationComponent>(AnimationComponent.Key);
            if (controller == null) return;

            // This reads the selection again, which yields the same entity as myGO because nothing
            // between the two calls changes the selection.
            NameComponent dirComponent = SelectionSet.GetSingle().getComponent<NameComponent>(NameComponent.Key);
            EntityObjectLink goNameComponent = myGO.getComponent<EntityObjectLink>(EntityObjectLink.Key);

            string path;
            Str oName = goNameComponent.getObject().getName();
            // Only a MeshAnimator object uses the animator's current sequence name; any other
            // object is keyed with play0. Example: object door playing open gives the path
            // door#open.
            if (goNameComponent.getObject() as MeshAnimator != null)
            {
                path = oName.String + "#" + controller.getAnimator().getCurrentSequenceName(false);
            }
            else
            {
                path = oName.String + "#" + "play0";
            }

            // The direction follows a $ sign, giving the most specific key, e.g. door#open$
            // followed by the direction value.
            string goDir = path + "$" + dirComponent.getDirection();

            // проверяем игровой дескриптор, по окончанию имени со всем направлением
            var desc = GameContext.Descriptions.getGameObjectDescriptor(Str.create(goDir));

            if (desc != null)
            {
                myObjectNameIndicator.myMeshAnimator.rendererHolder.setColor(Color.green);
                Texture texture = GameContext.GameAssets.load<Texture>(myWhiteTexture).getAsset();
                myObjectNameIndicator.myMeshAnimator.rendererHolder.setTexture(texture);
                myObjectNameIndicator.myMeshAnimator.rendererHolder.updateShader();
                // The collider is added so the indicator can receive the left-button click
                // registered just below.
                myObjectNameIndicator.myMeshAnimator.addCollider(null);
                // The file name is resolved now and captured by the delegate, so the click opens
                // this lookup's file even though desc is reused by the later lookups.
                string fileName = GameContext.getGameDataSource().getGameDataModel().getGameObjectDescriptorFileName(desc);
                myObjectNameIndicator.myMeshAnimator.setLBClickListener(
                    delegate ()
                    {
                        // The opened path is Application.dataPath, a slash, the descriptor's file
                        // name and .txt.
                        TextFileOpener.open(Application.dataPath + "/" + fileName + ".txt");
                    }
                );
            }
            else
            {
                myObjectNameIndicator.myMeshAnimator.rendererHolder.setColor(Color.red);
                Texture texture = GameContext.GameAssets.load<Texture>(myWhiteTexture).getAsset();
                myObjectNameIndicator.myMeshAnimator.rendererHolder.setTexture(texture);
                myObjectNameIndicator.myMeshAnimator.rendererHolder.updateShader();
                // Without a collider the red indicator no longer receives clicks.
                myObjectNameIndicator.myMeshAnimator.removeCollider();
            }

            // проверить для вссей последовательности в целом

            desc = GameContext.Descriptions.getGameObjectDescriptor(Str.create(path));

            if (desc != null)
            {
                mySequenceIndicator.myMeshAnimator.rendererHolder.setColor(Color.green);
                Texture texture = GameContext.GameAssets.load<Texture>(myWhiteTexture).getAsset();
                mySequenceIndicator.myMeshAnimator.rendererHolder.setTexture(texture);
                mySequenceIndicator.myMeshAnimator.rendererHolder.updateShader();
                mySequenceIndicator.myMeshAnimator.addCollider(null);
                string fileName = GameContext.getGameDataSource().getGameDataModel().getGameObjectDescriptorFileName(desc);
                mySequenceIndicator.myMeshAnimator.setLBClickListener(
                    delegate ()
                    {
                        TextFileOpener.open(Application.dataPath + "/" + fileName + ".txt");
                    }
                );
            }
            else
            {
                mySequenceIndicator.myMeshAnimator.rendererHolder.setColor(Color.red);
                Texture texture = GameContext.GameAssets.load<Texture>(myWhiteTexture).getAsset();
                mySequenceIndicator.myMeshAnimator.rendererHolder.setTexture(texture);
                mySequenceIndicator.myMeshAnimator.rendererHolder.updateShader();
                mySequenceIndicator.myMeshAnimator.removeCollider();
            }

            // проверить дескриптор для объекта в целом по имени

            desc = GameContext.Descriptions.getGameObjectDescriptor(oName);

            if (desc != null)
            {
                myNameIndicator.myMeshAnimator.rendererHolder.setColor(Color.green);
                Texture texture = GameContext.GameAssets.load<Texture>(myWhiteTexture).getAsset();
                myNameIndicator.myMeshAnimator.rendererHolder.setTexture(texture);
                myNameIndicator.myMeshAnimator.rendererHolder.updateShader();
                myNameIndicator.myMeshAnimator.addCollider(null);
                string fileName = GameContext.getGameDataSource().getGameDataModel().getGameObjectDescriptorFileName(desc);
                myNameIndicator.myMeshAnimator.setLBClickListener(
                    delegate ()
                    {
                        TextFileOpener.open(Application.dataPath + "/" + fileName + ".txt");
                    }
                );
            }
            else
            {
                myNameIndicator.myMeshAnimator.rendererHolder.setColor(Color.red);
                Texture texture = GameContext.GameAssets.load<Texture>(myWhiteTexture).getAsset();
                myNameIndicator.myMeshAnimator.rendererHolder.setTexture(texture);
                myNameIndicator.myMeshAnimator.rendererHolder.updateShader();
                myNameIndicator.myMeshAnimator.removeCollider();
            }
        }

    }
}
