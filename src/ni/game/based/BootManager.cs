using UnityEngine;

namespace ni.game.based
{
    /// <summary>Framework base of the game's boot object; the game's boot fills these in.</summary>
    public class BootManager : MonoBehaviour
    {
        public virtual void replayLevel()
        {
        }

        public virtual void showUI(bool show)
        {
        }

        public virtual void playLevel(string level)
        {
        }
    }
}
