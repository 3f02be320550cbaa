// Stand-in for the Unity engine: assets read from the Resources folder beside the program, not decoded.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object, new()
        {
            var folder = Path.Combine(root, Path.GetDirectoryName(path));
            // A missing folder throws here, and any file is returned as T; Unity gives null in
            // both cases.
            return Directory.GetFiles(folder, Path.GetFileName(path) + ".*").Select(Make<T>).FirstOrDefault();
        }

        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            return Directory.GetFiles(Path.Combine(root, path)).OrderBy(f => f, StringComparer.Ordinal).Select(Make<T>).ToArray();
        }

        private static T Make<T>(string file) where T : Object, new()
        {
            var asset = new T { name = Path.GetFileNameWithoutExtension(file) };
            if (asset is TextAsset text)
                text.text = File.ReadAllText(file);
            return asset;
        }
    }
}
