using A;
using Components;
using dracula.ui;
using LevelLayers;
using ni.events;
using ni.game.based;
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

        private DraculaMapWindow myMapWindow;
        private string myLevel;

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

            // The map closes once the chosen level is in place.
            GameContext.EventBus.registerListener<LevelLoadedEvent>(evt => closeMap());
            GameContext.Levels.setWindowOpener(openMap);
            GameContext.Shortcuts.registerShortcutAction(Str.create("editor.open"), openLevelEditor,
                () => LevelObject.getLevelObject() is EELevelObject && SceneUtil.getLevelEditor() == null, false);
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
            if (myMapWindow == null)
                myMapWindow = new DraculaMapWindowFabric().create(MAP_WINDOW);
        }

        /// <summary>Opens the level editor over the loaded level; key presses reach it while it is open.</summary>
        private void openLevelEditor()
        {
            GameContext.setPlaying(false);
            GameContext.setEditMode(true);
            LevelEditor editor = new LevelEditor();
            SceneUtil.setLevelEditor(editor);
            IListenerHolder keys = GameContext.EventBus.registerListener<KeyDownEvent>(editor.OnKeyDown);
            editor.addHandler(keys.unlisten, null);
            editor.ApplyEditMode();
        }

        private void closeMap()
        {
            if (myMapWindow != null)
            {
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

        public override void replayLevel()
        {
            if (myLevel != null)
                playLevel(myLevel);
        }
    }
}
