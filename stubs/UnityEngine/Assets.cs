// Stand-in for UnityEngine's assets and Resources: text files under Resources/ give TextAssets, art and audio give blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        public TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
        public override string ToString() { return text; }
    }

    /// <summary>Art, audio and animation assets: blank placeholders that keep their name and size.</summary>
    public class Texture : Object { public int width = 2, height = 2; public FilterMode filterMode; public TextureWrapMode wrapMode; }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { ARGB32 = 5, RGBA32 = 4, RGB24 = 3 }
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// This stub returns true for any non-null data and keeps the size unchanged; Unity decodes
        /// the image, takes its size and returns false for data it cannot read.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null; }
        /// <summary>
        /// Returns no bytes, where Unity returns the PNG file.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
        public void Apply() { }
        /// <summary>
        /// Makes a new texture on each read; Unity hands back one shared texture.
        /// </summary>
        public static Texture2D whiteTexture { get { return new Texture2D(4, 4) { name = "white" }; } }
    }
    public class RenderTexture : Texture { }
    public class Sprite : Object
    {
        public Texture2D texture = new Texture2D(2, 2);
        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
        public Vector2 pivot { get { return new Vector2(texture.width / 2f, texture.height / 2f); } }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(texture.width / 100f, texture.height / 100f, 0f)); } }
        /// <summary>
        /// Ignores rect and pivot, so the sprite spans its whole texture with a centred pivot and
        /// 100 pixels per unit, unlike Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, name = texture.name }; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot); }
    }
    public class AudioClip : Object
    {
        public float length = 1f;
        public int frequency = 44100, samples = 44100, channels = 2;
    }
    public class Font : Object { }
    /// <summary>
    /// Never null here; Unity returns null for a name that no shader has.
    /// </summary>
    public class Shader : Object { public static Shader Find(string name) { return new Shader { name = name }; } }
    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; }
        /// <summary>
        /// Ignored here; Unity stores the value on the material.
        /// </summary>
        public void SetFloat(string name, float value) { }
        public void SetColor(string name, Color value) { if (name == "_Color") color = value; }
    }
    public class AnimationClip : Object { public float length = 1f; }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }

    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".json", ".csv", ".bytes", ".xml", ".tsv", ".asset" };
        /// <summary>Builds the prefab for a path (the Player's table); the default makes one named after the path.</summary>
        public static Func<string, GameObject> PrefabBuilder;
        /// <summary>Folders whose prefabs are each named after the project's class they carry (the skills): a path there that neither the
        /// Player's table nor a concrete class holds has no asset (null), as in Unity.</summary>
        public static readonly HashSet<string> ClassFolders = new HashSet<string>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        /// <summary>Resources folders of unshipped assets that are not prefabs: an untyped Load there gives a blank asset of the type they hold.</summary>
        static readonly Dictionary<string, Type> folderTypes = new Dictionary<string, Type> { { "controller", typeof(RuntimeAnimatorController) }, { "Animation", typeof(AnimationClip) } };
        public static Object Load(string path, Type type)
        {
            string file = FindFile(path);
            string leaf = Path.GetFileName(path);
            if (type == typeof(Object) && file == null && folderTypes.TryGetValue(path.Split('/')[0], out Type held)) type = held;
            if (type == typeof(TextAsset) || (type == typeof(Object) && file != null))
                return file == null ? null : new TextAsset(File.ReadAllBytes(file), leaf);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (file == null) return null;
                var so = ScriptableObject.CreateInstance(type);
                JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                so.name = leaf;
                return so;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type == typeof(Object))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab == null) return null;
                return type == typeof(GameObject) || type == typeof(Object) ? prefab : (Object)prefab.GetComponent(type);
            }
            // Gives a blank placeholder even when nothing is at the path; Unity's Load gives null.
            return Placeholder(type, leaf);
        }

        /// <summary>A blank asset of the asked type named after the path (art, audio and animation are not shipped).</summary>
        public static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Texture) || type == typeof(Object)) type = typeof(Texture2D);
            Object o = type == typeof(Texture2D) ? new Texture2D(2, 2) : (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        static GameObject LoadPrefab(string path)
        {
            GameObject prefab = PrefabBuilder?.Invoke(path);
            if (prefab != null) return prefab;
            string leaf = Path.GetFileName(path);
            Type own = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch { return new Type[0]; } })
                .FirstOrDefault(t => t.Name == leaf && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract);
            if (own == null && ClassFolders.Contains(Path.GetDirectoryName(path).Replace('\\', '/'))) return null;
            var go = new GameObject(leaf, true);
            if (own != null) go.AddComponent(own);
            return go;
        }

        static string FindFile(string path)
        {
            string basePath = Path.Combine(Settings.ResourcesFolder, path);
            if (File.Exists(basePath) && Path.HasExtension(basePath)) return basePath;
            return textExtensions.Select(e => basePath + e).FirstOrDefault(File.Exists);
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Settings.ResourcesFolder, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(o => o != null).ToArray();
        }
        /// <summary>
        /// Done at once and frees nothing, unlike Unity.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
        public static void UnloadAsset(Object asset) { }
    }
}
