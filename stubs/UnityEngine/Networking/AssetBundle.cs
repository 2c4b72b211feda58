// Stand-in for UnityEngine's AssetBundle: a bundle file holds one asset's raw bytes.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly byte[] data;

        AssetBundle(byte[] data, string name) { this.data = data; this.name = name; }
        internal static AssetBundle FromBytes(byte[] data, string name) { return data == null || data.Length == 0 ? null : new AssetBundle(data, name); }

        public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? FromBytes(File.ReadAllBytes(path), Path.GetFileName(path)) : null; }
        public static AssetBundle LoadFromMemory(byte[] binary) { return FromBytes(binary, ""); }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        /// <summary>The bundle's one asset, whatever the name asked: TextAsset of the bytes, a ScriptableObject filled from
        /// JSON bytes, the prefab Resources gives for GameObjects and components, and a blank placeholder for art and audio.</summary>
        public Object LoadAsset(string name, Type type)
        {
            string leaf = Path.GetFileNameWithoutExtension(name);
            if (type == typeof(TextAsset)) return new TextAsset(data, leaf);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                string json = Encoding.UTF8.GetString(data).TrimStart('\uFEFF').Trim();
                if (json.StartsWith("{")) JsonUtility.FromJsonOverwrite(json, so);
                so.name = leaf;
                return so;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) return Resources.Load(leaf, type);
            return Resources.Placeholder(type, leaf);
        }
        public T[] LoadAllAssets<T>() where T : Object { return new[] { LoadAsset<T>(name) }; }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { asset = LoadAsset(name, type) }; }
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }

    public class AssetBundleRequest : AsyncOperation { public Object asset { get; internal set; } }

    public class AssetBundleManifest : Object { }
}
