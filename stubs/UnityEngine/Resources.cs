// Stand-in for Unity's Resources: loads the game's assets from the Resources folder beside the build
// (ScriptableObject assets as JSON, sprites from one-colour placeholder PNG files, text files).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        /// <summary>
        /// One path loads one object; null when no file of that name and kind is there.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            if (loaded.TryGetValue(path, out Object cached) && cached)
                return cached as T;
            string folder = Path.Combine(root, Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            if (file == null)
                return null;
            Object asset;
            if (typeof(T) == typeof(Sprite))
                asset = new Sprite { texture = new Texture2D { color = ReadFirstPixel(file) } };
            else if (typeof(T) == typeof(TextAsset))
                asset = new TextAsset { text = File.ReadAllText(file) };
            else
                asset = LoadScriptableObject(typeof(T), path, file);
            asset.name = Path.GetFileName(path);
            asset.SetAssetId(Serialization.StableId(path));
            loaded[path] = asset;
            return (T)asset;
        }

        private static Object LoadScriptableObject(Type type, string path, string file)
        {
            ScriptableObject asset = ScriptableObject.Create(type);
            Serialization.loadingPath = path;
            Serialization.inlineCount = 0;
            try
            {
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), asset);
            }
            finally
            {
                Serialization.loadingPath = null;
            }
            Engine.Call(asset, "OnEnable");
            return asset;
        }

        /// <summary>
        /// The colour of an 8-bit RGB or RGBA PNG's first pixel: the placeholder art is of one colour.
        /// </summary>
        private static Color ReadFirstPixel(string file)
        {
            byte[] png = File.ReadAllBytes(file);
            MemoryStream data = new MemoryStream();
            bool alpha = false;
            for (int at = 8; at < png.Length;)
            {
                int length = png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
                string chunk = System.Text.Encoding.ASCII.GetString(png, at + 4, 4);
                if (chunk == "IHDR")
                    alpha = png[at + 17] == 6;
                else if (chunk == "IDAT")
                    data.Write(png, at + 8, length);
                at += length + 12;
            }
            data.Position = 0;
            byte[] pixel = new byte[5];
            new ZLibStream(data, CompressionMode.Decompress).ReadExactly(pixel, 0, alpha ? 5 : 4);
            return new Color(pixel[1] / 255f, pixel[2] / 255f, pixel[3] / 255f, alpha ? pixel[4] / 255f : 1f);
        }

        /// <summary>
        /// Every live object of T, assets and scene objects.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.Live<T>().Where(o => o).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { isDone = true };
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }
}
