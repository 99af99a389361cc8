using A;
using Components;
using Events;
using LevelLayers;
using ni.animation.mesh;
using ni.events;
using ni.game.based;
using ni.game.based.text;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace ComponentStack
{
    /// <summary>
    /// The mesh animation editor's window: the name bar, the sequences panel and the active part's
    /// transform. It owns the MeshAnimatorEditor, passes it the keys, lets a click on a part select
    /// it, and goes away when the editor exits.
    /// </summary>
    public class EditableObject : UIWindowBase
    {
        private static readonly Str myLayoutNid = Str.create("Data/Windows/EditableObject");

        public NameBar nameBar;

        private SequencesPanel mySequencesPanel;
        private TextObjectTMP myTransformLabel;
        private TextField myValueInput;
        private MeshAnimatorEditor myEditor;

        /// <summary>Unloads the level and opens the editor on the animation i_name (new, plain or composite).</summary>
        public static EditableObject open(Str i_name)
        {
            SceneUtil.Cleanup();
            GameContext.setEditMode(true);

            EditableObject window = GameContext.Ui.createWindow<EditableObject>(WindowType.HUD);
            UIWindowBaseObject layout = GameContext.Ui.createAsControl<UIWindowBaseObject>("EditableObjectLayout");
            layout.loadFromFile(myLayoutNid);
            window.addChild(layout);
            window.nameBar = new NameBar(window.getChildByName<TextField>("NameInput"));
            window.nameBar.nameInput.setText(i_name.String);
            window.mySequencesPanel = new SequencesPanel(window);
            window.myTransformLabel = window.getChildByName<TextObjectTMP>("TransformLabel");
            window.myValueInput = window.getChildByName<TextField>("ValueInput");
            window.listenEvents<FrameChangedEvent>(e => window.updateTransformProperty());

            // Insert adds the animation named in the value field as a part at the mouse.
            IListenerHolder keys = GameContext.EventBus.registerListener<KeyDownEvent>(e =>
            {
                if (e.myKeyCode == KeyCode.Insert) window.addPart(Str.create(window.myValueInput.getText()));
                else window.myEditor.OnKeyDown(e);
                window.mySequencesPanel.Refresh();
                window.updateTransformProperty();
            });
            window.myEditor = new MeshAnimatorEditor(() =>
            {
                keys.unlisten();
                window.destroy();
            });
            window.myEditor.SetHost(window);
            window.myEditor.LoadAnimator(i_name);
            window.addButtons();
            return window;
        }

        /// <summary>The editor's actions, one button each; value-taking ones read the value field.</summary>
        private void addButtons()
        {
            MeshAnimatorEditor e = myEditor;
            onButton("LoadButton", () => e.LoadAnimator(Str.create(nameBar.nameInput.getText())));
            onButton("PrevButton", () => { if (IsFrameValid(e.GetFrameIndex() - 1)) e.SetFrame(e.GetFrameIndex() - 1); });
            // Next from the last frame opens a new one, keyed with the pose it shows, so what is done there is stored.
            onButton("NextButton", () =>
            {
                if (!IsFrameValid(e.GetFrameIndex())) return;
                e.SetFrame(e.GetFrameIndex() + 1);
                if (!IsFrameValid(e.GetFrameIndex())) e.KeyAllParts(e.GetFrameIndex());
            });
            onButton("KeyAllButton", () => e.KeyAllParts(e.GetFrameIndex()));
            // The frame then shows the pose of the keys before it (the last frame goes); nothing is stored from the removed pose.
            onButton("RemoveKeysButton", () =>
            {
                int frame = e.GetFrameIndex();
                e.RemoveKeyFrames(frame);
                e.SetFrameIndex(-1);
                e.SetFrame(IsFrameValid(frame) ? frame : frame - 1);
            });
            onButton("InsertKeysButton", () =>
            {
                EntityBase part = e.GetActivePart();
                if (part != e.RootPart)
                    e.InsertKeyFrames(part.getComponent<NameComponent>(NameComponent.Key).getName(), part.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject(), e.GetFrameIndex());
            });
            onButton("AddSequenceButton", () => { if (myValueInput.getText().Length > 0) e.AddSequence(myValueInput.getText(), false); });
            onButton("AddCameraSequenceButton", () => { if (myValueInput.getText().Length > 0) e.AddSequence(myValueInput.getText(), true); });
            onButton("TypeButton", () =>
            {
                EntityBase part = e.GetActivePart();
                if (part != e.RootPart)
                    e.SetPartType(Str.create(((PartTypeEnum) (((int) part.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().PartType + 1) % 3)).ToString()));
            });
            getChildByName<NIButton>("ExitButton").addListener(b => e.Exit());
        }

        private void onButton(string i_name, System.Action i_action)
        {
            getChildByName<NIButton>(i_name).addListener(b =>
            {
                i_action();
                mySequencesPanel.Refresh();
                updateTransformProperty();
            });
        }

        public MeshAnimatorEditor getEditor()
        {
            return myEditor;
        }

        public SequencesPanel GetSequencesPanel()
        {
            return mySequencesPanel;
        }

        /// <summary>A frame inside the current sequence (its frames or key frames).</summary>
        public bool IsFrameValid(int i_frame)
        {
            Sequence sequence = myEditor.GetAnimator() != null ? myEditor.GetAnimator().getCurrentSequence() : null;
            return sequence != null && i_frame >= 0 && i_frame < System.Math.Max(1, sequence.getFramesCount());
        }

        /// <summary>Adds the animation i_fileName as a new part at the mouse, clickable.</summary>
        public EntityBase addPart(Str i_fileName)
        {
            EditablePart part = (EditablePart) myEditor.AddPart(i_fileName, i_fileName, PartTypeEnum.normal, true);
            if (part != null)
            {
                makeSelectable(part);
            }
            return part;
        }

        public void OnAnimatorLoaded()
        {
            mySequencesPanel.Refresh();
            foreach (Str name in myEditor.GetPartNames())
            {
                EditablePart part = myEditor.FindPart(name);
                if (part != myEditor.RootPart)
                {
                    part.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().addCollider(null);
                    makeSelectable(part);
                }
            }
            updateTransformProperty();
        }

        private void makeSelectable(EditablePart i_part)
        {
            // Shift-click adds the part to the selection, or takes it out.
            i_part.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject().setLBClickListener(() =>
            {
                if (!GameContext.Ui.isAnyShiftPressed()) myEditor.SelectPart(i_part);
                else if (myEditor.IsSelected(i_part)) myEditor.DetachPart(i_part);
                else myEditor.AttachPart(i_part);
                updateTransformProperty();
            });
        }

        /// <summary>Shows the name and position of the part that edits go to.</summary>
        public void updateTransformProperty()
        {
            EntityBase part = myEditor.GetActivePart();
            EntityObjectLink link = part != null ? part.getComponent<EntityObjectLink>(EntityObjectLink.Key) : null;
            NameComponent name = part != null ? part.getComponent<NameComponent>(NameComponent.Key) : null;
            BaseObject o = link != null ? link.getObject() : null;
            myTransformLabel.setTextAsIs(o == null ? string.Empty : "frame " + myEditor.GetFrameIndex() + "  " +
                (name != null ? name.getName() + "  " : string.Empty) + "x " + link.X.ToString("0.00") + "  y " + link.Y.ToString("0.00")
                + "  " + o.PartType + "  alpha " + o.rendererHolder.getHSBA().w.ToString("0.0"));
        }
    }
}
