/*
 * Static registry of downloaded asset bundles keyed by file name. downLoadByte fetches a bundle
 * through Unity's versioned cache and stores it. The typed getters look up the key and load the
 * asset named by the key plus a fixed extension. A getter returns null when the key was never
 * downloaded or has since been unloaded, so downLoadByte must finish for a key before that key is
 * read. Unload and AllUnload release bundles and remove their entries while keeping assets already
 * loaded from them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LoadAsset
{    
	/// <summary>
	/// 本番機能と違って同時にassetBundleから読み込んだ側からはUnload出来ない
	/// </summary>
	public static class AssetBundleFile
	{
		public static byte[] Live2dMocFile;
		
		/// <summary>
		/// Holder for a bundle. Unload clears its field before the entry is removed.
		/// </summary>
		private class AssetBundleRef
        {
        	public AssetBundle assetBundle = null;
        };
        
        private static Dictionary<string, AssetBundleRef> dictAssetBundleRefs = new Dictionary<string, AssetBundleRef>();
        
		//-------------------------------------------------------------------------------
		public static Sprite GetSprite(string keyName)
		{
			AssetBundleRef abRef;
	        if ( dictAssetBundleRefs.TryGetValue(keyName, out abRef))
	        {
	        	// The asset name inside the bundle is the key plus ".png"; for example, key "bg01"
	        	// loads "bg01.png". The getters below differ only in asset type and extension.
	        	return abRef.assetBundle.LoadAsset<Sprite>(string.Format("{0}.png", keyName));
	    	}
	        return null;
		}
		//-------------------------------------------------------------------------------
		public static Sprite GetSpriteJPG(string keyName)
		{
			AssetBundleRef abRef;
	        if ( dictAssetBundleRefs.TryGetValue(keyName, out abRef))
	        {
	        	return abRef.assetBundle.LoadAsset<Sprite>(string.Format("{0}.jpg", keyName));
	    	}
	        return null;
		}		
		//-------------------------------------------------------------------------------
		public static Texture2D GetTexture(string keyName)
		{
			AssetBundleRef abRef;
	        if ( dictAssetBundleRefs.TryGetValue(keyName, out abRef))
	        {
	        	return abRef.assetBundle.LoadAsset<Texture2D>(string.Format("{0}.png", keyName));
	    	}
	        return null;
		}
		//-------------------------------------------------------------------------------
		public static TextAsset GetJsonAsset(string keyName)
        {
			AssetBundleRef abRef;
	        if ( dictAssetBundleRefs.TryGetValue(keyName, out abRef))
	        {
	        	return abRef.assetBundle.LoadAsset<TextAsset>(string.Format("{0}.json", keyName));
	    	}
	        return null;
        }
        
		public static TextAsset GetTextAsset(string keyName)
		{
			AssetBundleRef abRef;
	        if ( dictAssetBundleRefs.TryGetValue(keyName, out abRef))
	        {
	        	return abRef.assetBundle.LoadAsset<TextAsset>(string.Format("{0}.txt", keyName));
	    	}
	        return null;
		}
		
		public static TextAsset GetBytesTextAsset(string keyName)
		{
			AssetBundleRef abRef;
	        if ( dictAssetBundleRefs.TryGetValue(keyName, out abRef))
	        {
	        	return abRef.assetBundle.LoadAsset<TextAsset>(string.Format("{0}.bytes", keyName));
	    	}
	        return null;
		}
		
		public static TextAsset GetMocBytesTextAsset(string keyName)
		{
			AssetBundleRef abRef;
	        if ( dictAssetBundleRefs.TryGetValue(keyName, out abRef))
	        {
	            // Moc data is read as a TextAsset from an asset named by the key plus ".moc".
	            return abRef.assetBundle.LoadAsset<TextAsset>(string.Format("{0}.moc", keyName));
	    	}
	        return null;
		}
		
		public static AudioClip GetAudio(string keyName){
			AssetBundleRef abRef;
	        if ( dictAssetBundleRefs.TryGetValue(keyName, out abRef))
	        {
	        	return abRef.assetBundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", keyName));
	        }
	        return null;
		}

		//現状アセットバンドルから直接ロードするのは難しいので保持するように
		public static AssetBundle GetAssetBundle(string keyName)
		{
			AssetBundleRef tmp;
	        if ( dictAssetBundleRefs.TryGetValue(keyName, out tmp))
	        {
	        	// Returns the bundle itself, so callers can load assets under any name rather than
	        	// only key plus extension.
	        	return tmp.assetBundle;
	        }
	        return null;
		}
		
		//※AssetBundle作成で利用
		public static IEnumerator downLoadByte(BundleFileRef bundle)
        {
			// The bundle's fileName becomes the registry key that the getters use.
			string keyName = bundle.fileName;
			
			// Waits frame by frame until Unity's cache system is ready, since
			// LoadFromCacheOrDownload depends on it.
			while (!Caching.ready)
			{
				yield return null;
			}
			
			// The version decides cache reuse. A cached copy with the same url and version is
			// loaded locally; otherwise the file is downloaded.
			using(WWW www = WWW.LoadFromCacheOrDownload(bundle.url, bundle.version))
			{
				yield return www;
				if (www.error != null)
				{
					// The error is thrown from inside the coroutine, so no entry is stored for
					// this key.
					throw new Exception("WWW download:" + www.error);
				}
				AssetBundle assetBundle = www.assetBundle;
				AssetBundleRef abRef = new AssetBundleRef();
				abRef.assetBundle = assetBundle;
				// Indexer assignment overwrites any existing entry for the same key.
				dictAssetBundleRefs[keyName] = abRef;
			}
    	}
    	
        //-------------------------------------------------------------------------------
        /// <summary>
        /// すべてのアセットバンドルを削除する
        /// </summary>
        public static void AllUnload()
		{
			// Unload removes entries from the dictionary, so this foreach walks a copy of
			// the keys.
			foreach(var key in new List<string>(dictAssetBundleRefs.Keys))
			{
				Unload(key, false);
			}
		}
        
        //-------------------------------------------------------------------------------
        /// <summary>
        /// アセットバンドルファイルを削除する
        /// </summary>
        public static void Unload(string keyName, bool allObjects = false)
        {
        	// A null key is ignored, and a key not in the registry does nothing.
        	if(keyName == null) return;
        	
			AssetBundleRef abRef;
			if(dictAssetBundleRefs.TryGetValue(keyName, out abRef) == true)
			{
	        	// With allObjects false, objects already loaded from the bundle survive; with
	        	// true, they are destroyed too.
	        	abRef.assetBundle.Unload(allObjects);
	        	abRef.assetBundle = null;
				dictAssetBundleRefs.Remove(keyName);
			}
        }
    }
    
    [Serializable]
    public class BundleFileRef
    {
        public int version;          //!< キャッシュ判定用のバージョン
        public string url;           //!< 保存先URL
        public string fileName;      //!< ファイル名
        public string filePath;      //!< 保存先のファイルパス
        public bool isDownload;      //!< ダウンロード完了時＝true

    }
}
