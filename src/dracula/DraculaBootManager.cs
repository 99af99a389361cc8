using System;
using A;
using Components;
using dracula.ui;
using Events;
using LevelLayers;
using ni.events;
using ni.game.based;
using ni.game.tutorial;
using ni.serialization;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace dracula
{
    /// <summary>
    /// The game's boot: sets up the context, the entity systems and the shortcut bindings, opens
    /// the map and plays the levels chosen there.
    /// </summary>
    public class DraculaBootManager : BootManager
    {
        private static readonly Str MAP_WINDOW = Str.create("Data/Windows/MapWindow");
        private static readonly Str OPTIONS_WINDOW = Str.create("Data/Windows/OptionsWindow");
        private static readonly Str TUTORIAL_WINDOW = Str.create("Data/Windows/TutorialWindow");
        private static readonly Str FACE_TUTORIAL_BOX = Str.create("Data/Windows/FaceTutorialBox");

        private DraculaMapWindow myMapWindow;
        private string myLevel;
        private BaseTutorialWindow myTutorial;
        private DraculaOptionsWindow myOptionsWindow;

        private void Start()
        {
            // init also makes the shortcut manager, which reads the bindings file.
            GameContext.init(this);

            LevelLayers.ComponentRegistry systems = GameContext.Entities.getSystems();
            systems.Add<ActorUpdateSystem>(new ActorUpdateSystem());
            systems.Add<CameraFollowSystem>(new CameraFollowSystem());
            systems.Add<LevelUpdateSystem>(new LevelUpdateSystem());
            systems.Add<NoOpSystem>(new NoOpSystem());
            systems.Add<PathFollowSystem>(new PathFollowSystem());
            systems.Add<SafeUpdateSystem>(new SafeUpdateSystem());
            systems.Add<TimedComponentSystem>(new TimedComponentSystem());
            ni.game.units.UnitsManager.init();

            // The map closes once the chosen level is in place.
            GameContext.EventBus.registerListener<LevelLoadedEvent>(evt => closeMap());
            GameContext.EventBus.registerListener<LevelLoadedEvent>(onLevelLoaded);
            // Actions of the map layout's buttons (BUTTON_ACTION): PlayLevelN plays level N.
            for (int n = 1; n <= Math.Max(GameRules.getTotalLevelsInGame(), GameRules.getTotalLevelsInExtraMode()); n++)
            {
                string level = n + "";
                GameContext.Shortcuts.registerShortcutAction(Str.create("PlayLevel" + level), () => playLevel(level), null, false);
            }
            GameContext.Shortcuts.registerShortcutAction(Str.create("OpenOptions"), delegate
            {
                myOptionsWindow = GameContext.Ui.openWindow<DraculaOptionsWindow>(OPTIONS_WINDOW, WindowType.System);
            }, null, false);
            GameContext.Levels.setWindowOpener(openMap);
            GameContext.Shortcuts.registerShortcutAction(Str.create("animeditor.open"), () => { closeMap(); ComponentStack.EditableObject.open(Str.create("new")); }, () => !GameContext.isEditMode(), false);
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.open"), openLevelEditor,
                () => LevelObject.getLevelObject() is EELevelObject && !GameContext.isEditMode(), false);
            GameContext.Shortcuts.loadBindings("Data/Shortcuts");
            openMap();
        }

        private void Update()
        {
            GameTime.update(Time.deltaTime);
            GameContext.Jobs.update();
            TweenRunner.update();
            GameContext.Ui.update();
            GameContext.Entities.update(Time.deltaTime);
        }

        private void openMap()
        {
            if (myMapWindow != null)
                return;
            myMapWindow = new DraculaMapWindowFabric().create(MAP_WINDOW);
            JsonSerializer step = JsonSerializer.parse(ResourceLoader.loadText(MAP_WINDOW.String)).getObject("tutorial");
            if (step != null)
                showTutorial(step, myMapWindow.getChildByName<BaseObject>(step.getString("owner", "")));
        }

        /// <summary>
        /// Entities with a "highlight" colour get the circles effect; the level's tutorial step
        /// opens over the entity it names.
        /// </summary>
        private void onLevelLoaded(LevelLoadedEvent evt)
        {
            EELevelObject level = evt.levelObject as EELevelObject;
            // The level editor's reloads (undo, redo, other levels) start no tutorial or circles.
            if (level == null || GameContext.isEditMode())
                return;
            JsonSerializer step = level.getTutorialStep();
            for (int i = 0; i < GameRules.getLayerCount(); i++)
            {
                foreach (EditablePart e in level.getEntities(i))
                {
                    JsonSerializer data = level.getEntityData(e);
                    if (data != null && data.has("highlight"))
                        DraculaUIHelper.addCirclesEffect(e, data.getStr("highlight"), DraculaUIHelper.maxCirclesCount, true);
                    if (step != null && e.getComponent<NameComponent>(NameComponent.Key).getName().String == step.getString("owner", ""))
                        showTutorial(step, e.getComponent<EntityObjectLink>(EntityObjectLink.Key).getObject());
                }
            }
        }

        /// <summary>
        /// Opens a tutorial step's window ("face": the face box) with its text over its owner.
        /// </summary>
        private void showTutorial(JsonSerializer step, BaseObject owner)
        {
            BaseTutorialWindow window = step.getBool("face", false)
                ? GameContext.Ui.openWindow<FaceTutorialBox>(FACE_TUTORIAL_BOX, WindowType.Tooltip)
                : GameContext.Ui.openWindow<DraculaTutorialWindow>(TUTORIAL_WINDOW, WindowType.Tooltip);
            GameContext.addObject(window);
            window.myText = step.getString("text", "");
            window.setup(owner);
            myTutorial = window;
        }

        /// <summary>The game's own UI over a level, its tutorial step, hides while an editor is open.</summary>
        public override void showUI(bool show)
        {
            if (myTutorial != null && myTutorial.isAlive())
                myTutorial.setActive(show);
        }

        /// <summary>
        /// Opens the level editor over the loaded level as its file holds it (the editor reloads
        /// it); key presses reach the editor while it is open.
        /// </summary>
        private void openLevelEditor()
        {
            LevelEditor editor = new LevelEditor();
            SceneUtil.setLevelEditor(editor);
            IListenerHolder keys = GameContext.EventBus.registerListener<KeyDownEvent>(editor.OnKeyDown);
            editor.addHandler(keys.unlisten, null);
            editor.ReplayLevel();
        }

        /// <summary>Closes the map and its tutorial step.</summary>
        private void closeMap()
        {
            if (myMapWindow != null)
            {
                if (myTutorial != null)
                    myTutorial.destroy();
                // The options window is opened from the map, and goes with it.
                if (myOptionsWindow != null)
                    myOptionsWindow.destroy();
                myMapWindow.destroy();
                myMapWindow = null;
            }
        }

        /// <summary>
        /// Loads Data/Levels/levelNNN for the level number n ("7" loads level007).
        /// </summary>
        public override void playLevel(string n)
        {
            myLevel = n;
            GameContext.Levels.loadLevelAsync(Str.create("Data/Levels/level" + int.Parse(n).ToString("000")), 0, true, false);
        }

        /// <summary>Plays again the level in place (the one the editor moved to), else the last one played.</summary>
        public override void replayLevel()
        {
            LevelObject level = LevelObject.getLevelObject();
            if (level != null)
                playLevel(level.getLevelNum() + "");
            else if (myLevel != null)
                playLevel(myLevel);
        }
    }
}
