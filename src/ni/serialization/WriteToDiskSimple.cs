/*
 * Writes a string to a fixed path, creating any missing folders first and replacing an existing
 * file.
 */
using System.IO;

namespace ni.serialization {
/// <summary>Writes text to one file, creating its folders.</summary>
public class WriteToDiskSimple {
    private readonly string myPath;

    public WriteToDiskSimple(string path) {
        myPath = path;
    }

    public void writeToDisk(string data) {
        string folder = Path.GetDirectoryName(Path.GetFullPath(myPath));
        // The folder is null only for a root path, and then no folder is created.
        if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
        File.WriteAllText(myPath, data);
    }
}
}
