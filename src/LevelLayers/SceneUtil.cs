using A;
using Components;
using ni.events;
using ni.game.based;
using ni.utils.str;

namespace LevelLayers
{
    /// <summary>Reaches the open level editor and loads or unloads levels for the editors.</summary>
    public static class SceneUtil
    {
        private static LevelEditor ourEditor;

        /// <summary>The open level editor, or null.</summary>
        public static LevelEditor getLevelEditor()
        {
            return ourEditor;
        }

        public static void setLevelEditor(LevelEditor i_editor)
        {
            ourEditor = i_editor;
        }

        public static void onEditorClosed()
        {
            ourEditor = null;
        }

        /// <summary>
        /// Loads level i_num from the resources and opens the editor over it again once it has
        /// loaded, keeping the number for a later save; the level starts its own undo history.
        /// </summary>
        public static void loadLevel(int i_num)
        {
            IListenerHolder listener = null;
            if (ourEditor != null)
            {
                SelectionSet.RemoveAll(ourEditor, false);
            }
            GameContext.setPlaying(false);
            GameContext.setEditMode(true);
            listener = GameContext.EventBus.registerListener<LevelLoadedEvent>(evt =>
            {
                listener.unlisten();
                evt.levelObject.setLevelNum(i_num);
                if (ourEditor != null)
                {
                    ourEditor.ApplyEditMode();
                    ourEditor.StartHistory();
                }
            });
            GameContext.Levels.loadLevelAsync(Str.create("Data/Levels/level" + StringUtils.intToStrWithLeadingZeros(i_num, 3)), 0, true, false);
        }

        /// <summary>Unloads the current level, if any, keeping it as the previous state (the animation editor works without a level).</summary>
        public static void Cleanup()
        {
            SelectionSet.Clear();
            if (LevelObject.getLevelObject() != null)
            {
                GameContext.Levels.unloadLevel();
            }
        }
    }
}
