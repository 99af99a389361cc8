using System.IO;
using A;
using App.Locking;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace ni.game.based
{
    /// <summary>
    /// Loads level files into a new EELevelObject (GameContext.Levels). A load runs as a job on
    /// the next frame, so callers may still read the current level and register for
    /// LevelLoadedEvent after asking for it.
    /// </summary>
    public class LevelLoader
    {
        private Str myCurrentPath;
        private Str myPreviousStatePath;
        private ActionCallback myWindowOpener;

        /// <summary>
        /// fromResources: the path is a resource under Common/ (e.g. "Data/Levels/level001");
        /// otherwise it is a file path (absolute, or relative to the working folder).
        /// </summary>
        public void loadLevelAsync(Str path, int arg, bool fromResources, bool absoluteFile)
        {
            GameContext.Jobs.invokeLater(0, () => loadLevel(path, fromResources), "LoadLevelJob", false, 0);
        }

        /// <summary>
        /// Loads the level at path, or, with no path, leaves the level and opens the window that
        /// the boot set with setWindowOpener.
        /// </summary>
        public void loadLevelOrWindow(Str path, int arg)
        {
            if (!Str.isNullOrEmpty(path))
            {
                loadLevelAsync(path, arg, !File.Exists(path.String), false);
                return;
            }
            unloadLevel();
            if (myWindowOpener != null)
                myWindowOpener();
        }

        public void setWindowOpener(ActionCallback opener)
        {
            myWindowOpener = opener;
        }

        /// <summary>
        /// The level path of the state before the current one (null for a window).
        /// </summary>
        public Str getPreviousStatePath()
        {
            return myPreviousStatePath;
        }

        private void loadLevel(Str path, bool fromResources)
        {
            string text = fromResources ? ResourceLoader.loadText(path.String) : (File.Exists(path.String) ? File.ReadAllText(path.String) : null);
            JsonSerializer json = text == null ? null : JsonSerializer.parse(text);
            if (json == null)
            {
                Debug.LogError("Level not found or unreadable: " + path);
                return;
            }

            unloadLevel();
            myCurrentPath = path;
            EELevelObject level = BaseObject.createObject<EELevelObject>();
            level.name = "Level";
            GameContext.addObject(level);
            LevelObject.setLevelObject(level);
            level.load(json);
            LevelManager.InLevel = true;
            GameContext.EventBus.fireEvent(new LevelLoadedEvent(level));
        }

        /// <summary>
        /// Leaves the current level: destroys its entities and the scene root objects that are
        /// not kept alive (the level object among them).
        /// </summary>
        public void unloadLevel()
        {
            myPreviousStatePath = myCurrentPath;
            myCurrentPath = null;
            LevelObject level = LevelObject.getLevelObject();
            if ((object) level == null)
                return;

            LevelManager.InLevel = false;
            EELevelObject eeLevel = level as EELevelObject;
            if ((object) eeLevel != null)
                eeLevel.destroyEntities();
            LevelObject.setLevelObject(null);
            level.destroy();
            foreach (BaseObject o in GameContext.getObjects().ToArray())
            {
                if (!GameContext.isKeptAlive(o))
                {
                    GameContext.getObjects().Remove(o);
                    o.destroy();
                }
            }
            GameContext.EventBus.fireEvent(new LevelUnLoadedEvent());
        }
    }
}
