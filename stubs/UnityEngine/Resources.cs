// Stand-in for the engine's UnityEngine.Resources, TextAsset and AsyncOperation: assets come from the host's
// registrations, else from text files in a Resources folder beside the program.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Loads assets by path.
    /// </summary>
    public static class Resources
    {
        /// <summary>The asset registered under _path (built once), else the file Resources/_path
        /// next to the program as a TextAsset, else null.</summary>
        public static Object Load(string _path)
        {
            Object asset = Engine.LoadAsset(_path);
            if (asset != null) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", _path);
            if (!File.Exists(file)) return null;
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
