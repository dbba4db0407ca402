// Stand-in for the engine's UnityEngine.Resources, TextAsset and AsyncOperation: assets come from the host's
// registrations, else from text files in a Resources folder beside the program.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path.
    /// </summary>
    public static class Resources
    {
        /// <summary>The asset registered under _path (built once), else the file Resources/_path
        /// next to the program, whatever its extension, as a TextAsset, else null. As in the engine,
        /// _path names no extension: "credits.txt" finds no file credits.txt.</summary>
        public static Object Load(string _path)
        {
            Object asset = Engine.LoadAsset(_path);
            if (asset != null) return asset;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(_path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(_path)) : null;
            if (file == null) return null;
            asset = new TextAsset(File.ReadAllText(file));
            asset.name = Path.GetFileNameWithoutExtension(_path);
            Engine.assetCache[_path] = asset;
            return asset;
        }

        public static T Load<T>(string _path) where T : Object => Load(_path) as T;

        /// <summary>Nothing to unload here.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    /// <summary>
    /// A text file asset.
    /// </summary>
    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset(string _text)
        {
            content = _text;
        }

        public string text => content;
    }

    /// <summary>
    /// A background operation; here it is always already done.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }
}
