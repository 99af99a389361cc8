using System.IO;
using ni.serialization;

namespace ni.animation {
/// <summary>Reads every animation file under the Animation folder (and its subfolders) into AnimatorRegistry.</summary>
public static class AnimatorImporter {
    private const string Folder = "Assets/Resources/Common/Animation";
    private static bool ourImported;

    /// <summary>Rescans the folder; with clear, animations registered only in memory are dropped first.</summary>
    public static void importAnimation(bool clear) {
        ourImported = true;
        if (clear) {
            AnimatorRegistry.clear();
        }
        if (!Directory.Exists(Folder)) {
            return;
        }
        foreach (string path in Directory.GetFiles(Folder, "*.txt", SearchOption.AllDirectories)) {
            JsonSerializer root = JsonSerializer.parse(File.ReadAllText(path));
            JsonSerializer.Array objects = root != null ? root.getArray("objects") : null;
            for (int i = 0; objects != null && i < objects.size(); ++i) {
                JsonSerializer json = objects.getItem(i);
                // As for objects registered after a save: the category is read from "t".
                if (!json.has("category")) {
                    json.add("category", json.getString("t", ""));
                }
                AnimatorRegistry.registerNewObject(json, null, false);
            }
        }
    }

    internal static void importOnce() {
        if (!ourImported) {
            importAnimation(false);
        }
    }
}
}
