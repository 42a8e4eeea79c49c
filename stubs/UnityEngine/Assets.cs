// Stand-in for Unity's assets and their loading: Resources.Load/LoadAll read the files under the `Resources` folder
// of the build output (text files give a TextAsset, .png a Texture2D with the size read from the file, .wav an
// AudioClip with the length read from the file; an asset's name is its file name without extension; a missing asset
// gives null). Meshes, materials and Graphics draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1
    }

    public enum TextureWrapMode
    {
        Clamp = 1
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Find always gives a new Shader carrying the asked name, while Unity gives null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Material(Shader shader) { name = shader.name; }
        public Texture mainTexture { get; set; }
        public Color color { get; set; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector3[] normals { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        /// <summary>
        /// Clear leaves vertices, normals, uv and triangles as they were, while Unity's Mesh.Clear
        /// empties the vertex data and triangle indices; Optimize and RecalculateBounds likewise do
        /// nothing here.
        /// </summary>
        public void Clear() { }
        public void Optimize() { }
        public void RecalculateBounds() { }
    }

    public static class Graphics
    {
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }

    public static class Resources
    {
        private static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path, Type systemTypeInstance)
        {
            string folder = Path.Combine(root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(folder))
                return null;
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Path.GetFileNameWithoutExtension(file) == Path.GetFileName(path))
                {
                    Object asset = LoadFile(file, systemTypeInstance);
                    if (asset != null)
                        return asset;
                }
            }
            return null;
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> assets = new List<Object>();
            string folder = Path.Combine(root, path);
            if (Directory.Exists(folder))
            {
                string[] files = Directory.GetFiles(folder);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string file in files)
                {
                    Object asset = LoadFile(file, systemTypeInstance);
                    if (asset != null)
                        assets.Add(asset);
                }
            }
            return assets.ToArray();
        }

        private static Object LoadFile(string file, Type type)
        {
            string extension = Path.GetExtension(file).ToLowerInvariant();
            bool isTexture = extension == ".png", isAudio = extension == ".wav";
            // Any type other than TextAsset and AudioClip, even Object, gets only .png files here,
            // whereas Unity's Load with typeof(Object) gives an asset of any kind.
            if (type == typeof(TextAsset) ? (isTexture || isAudio) : type == typeof(AudioClip) ? !isAudio : !isTexture)
                return null;
            string key = file + "|" + type.Name;
            Object asset;
            if (loaded.TryGetValue(key, out asset))
                return asset;
            byte[] bytes = File.ReadAllBytes(file);
            string name = Path.GetFileNameWithoutExtension(file);
            if (isTexture)
                asset = new Texture2D { name = name, width = ReadBigEndian(bytes, 16), height = ReadBigEndian(bytes, 20) };
            else if (isAudio)
                asset = new AudioClip { name = name, length = ReadWaveLength(bytes) };
            else
                asset = new TextAsset { name = name, text = Encoding.UTF8.GetString(bytes) };
            loaded[key] = asset;
            return asset;
        }

        private static int ReadBigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }

        // RIFF/WAVE: the length is the data chunk's size over the fmt chunk's byte rate
        private static float ReadWaveLength(byte[] bytes)
        {
            int byteRate = 0, dataSize = 0;
            for (int i = 12; i + 8 <= bytes.Length; )
            {
                string id = Encoding.ASCII.GetString(bytes, i, 4);
                int size = BitConverter.ToInt32(bytes, i + 4);
                if (id == "fmt ")
                    byteRate = BitConverter.ToInt32(bytes, i + 16);
                else if (id == "data")
                    dataSize = size;
                i += 8 + size + (size & 1);
            }
            return byteRate == 0 ? 0f : (float)dataSize / byteRate;
        }
    }
}
