// Stand-in for the sound engine: nothing plays, each request is logged.
using UnityEngine;

namespace ni.game.based.sound
{
    public class SoundManager
    {
        public void play(string name, bool loop, int channel, bool force)
        {
            Debug.Log("sound: play " + name);
        }
    }
}
