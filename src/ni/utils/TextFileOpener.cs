// Stand-in for opening a text file in an outside editor: logs the path.
using UnityEngine;

namespace ni.utils
{
    public static class TextFileOpener
    {
        public static void open(string path)
        {
            Debug.Log("open text file: " + path);
        }
    }
}
