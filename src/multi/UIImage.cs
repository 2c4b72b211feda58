/*
 * Base for UI image components that load sprites by name. A load checks the static spInfo cache
 * first, then an asset bundle file under CachePath, then the file server. Bundles opened from disk
 * are recorded per name in spInfo until DeleteSprites releases them. Permeation(true) hides the
 * image while a load runs and Permeation(false) restores opaque white once a sprite is set.
 * Subclasses override Init, FadeIn, FadeOut and the raycast hooks.
 */
using UnityEngine;
using UnityEngine.UI;
using torretroLib;
using System.Collections.Generic;
using System.Collections;
using System.IO;

///  <summary>
///  画像の管理
///  </summary>
namespace multi
{
	public class UIImage : MonoBehaviour
	{
		/// <summary>
		/// Pairs a cached sprite with the bundle it came from. Delete unloads with true, or destroys
		/// the sprite and its texture when the bundle is already unloaded.
		/// </summary>
		struct SpriteInfo
		{
			public AssetBundle bundle;
			public Sprite sprite;

			public SpriteInfo(AssetBundle bundle, Sprite sprite)
			{
				this.bundle = bundle;
				this.sprite = sprite;
			}

			public void Delete()
			{
				if (bundle)
					bundle.Unload(true);
				else if (sprite)
				{
					if (sprite.texture)
						Object.Destroy(sprite.texture);
					Object.Destroy(sprite);
				}
				sprite = null;
			}
		}

		protected Image image;
		private AssetBundle bundle;
		/// <summary>
		/// Fully transparent; shown while a sprite is loading.
		/// </summary>
		protected Color permation = new Color(0f, 0f, 0f, 0f);
		protected Color defalutColor = new Color(1f, 1f, 1f, 1f);
		/// <summary>
		/// Grey of about 200/255 per channel, used by DarkImage.
		/// </summary>
		protected Color dark = new Color(0.7843f, 0.7843f, 0.7843f, 1f);

		virtual protected void Awake()
		{
			image = GetComponent<Image>();
		}

		virtual public void Init(int _value){}

		/// <summary>
		/// Only overrides are meant to run; the base version logs an error.
		/// </summary>
		virtual public void Init<T>(T _value)
		{
			Debug.LogError("UIObjectController Template Method");
		}

		public virtual UIImage Init()
		{
			return this;
		}

		public void SetImage(Sprite sp)
		{
			image.sprite = sp;
		}

		public void Permeation(bool isPemation)
		{
			if (!image)
			{
				image = GetComponent<Image>();
			}
			image.color = (isPemation) ? permation : defalutColor;
		}

		public void DarkImage(bool isDark)
		{
			if (!image)
			{
				image = GetComponent<Image>();
			}
			image.color = (isDark) ? dark : defalutColor;
		}

		/// <summary>
		/// 画像を削除して消す
		/// </summary>
		public virtual void Delete()
		{
			if (image)
				image.sprite = null;
		}

		/// <summary>
		/// 画像ゲームオブジェクトを削除
		/// </summary>
		public virtual void Destroy()
		{
			if (image)
				image.sprite = null;
		}
	

		/// <summary>
		/// Shared by every instance and keyed by asset name; the first entry for a name is kept and
		/// later loads never replace it.
		/// </summary>
		static Dictionary<string, SpriteInfo> spInfo = new Dictionary<string, SpriteInfo>();

		/// <summary>
		/// TextureSpritCache使うバージョン
		/// </summary>
		public bool GetImage(string name, FileMoveWatcher.FileType type = FileMoveWatcher.FileType.none)
		{
			// Returns true on a cache hit, a local bundle load, or once a download has started;
			// false for a null name or a local bundle that fails to open.
			Permeation(true);

			if (name == null)
			{
				Permeation(false);
				return false;
			}
		
			if (!image)
			{
				image = GetComponent<Image>();
			}

			//保存されている辞書から検査
			if (spInfo.ContainsKey (name))
			{
				image.sprite = spInfo [name].sprite;
				Permeation(false);
				return true;
			}

			//ローカルファイルか検査
			if(!File.Exists(SceneDataManager.Instance.GameData.CachePath + name))
			{
				//ダウンロードする
				StartCoroutine(dlFile_Server(name, type));
				// Returns before the download finishes; the image stays transparent until
				// dlFile_Server sets the sprite.
				return true;		
			}

        	bundle = AssetBundle.LoadFromFile(Path.Combine(SceneDataManager.Instance.GameData.CachePath, name));
			if (bundle)
			{
				if(image == null)
				{
					image = GetComponent<Image>();
				}

        	    image.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", name));
				
				//アセットバンドルを辞書に入れておく
				if(!spInfo.ContainsKey(name))
				{
					spInfo.Add(name, new SpriteInfo(bundle, image.sprite));
				}
        	    // Unload(false) frees the bundle while keeping the sprite just loaded.
        	    bundle.Unload(false);
				Permeation(false);
				return true;
			}

			// The image is left transparent here.
			return false;
		}

		/// <summary>
		/// permation chooses the final transparency; canCache false skips the lookup but still adds
		/// the entry when the name is absent. image must already be set by Awake.
		/// </summary>
		public IEnumerator GetImageWWW(string name, FileMoveWatcher.FileType type = FileMoveWatcher.FileType.none, bool permation = false, bool canCache = true)
		{
			Permeation(true);

			//保存されている辞書から検査
			if (canCache)
			{
				if(spInfo.ContainsKey(name))
				{
					image.sprite = spInfo[name].sprite;
					Permeation(permation);
					yield break;
				}
			}
			
			//ローカルファイルか検査
			if(File.Exists(SceneDataManager.Instance.GameData.CachePath + name))
			{
				using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + name))
				{
					yield return www;
					bundle = www.assetBundle;

					if (bundle != null)
					{
						image.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", name));
						
						//アセットバンドルを辞書に入れておく
						if(!spInfo.ContainsKey(name))
						{
							spInfo.Add(name, new SpriteInfo(bundle, image.sprite));
						}
        	    		bundle.Unload(false);
						Permeation(permation);
					}
				}
			}
			//DLする
			else
			{
				// Unlike GetImage, this waits for the download to finish.
				yield return StartCoroutine(dlFile_Server(name, type, permation));
			}
		}

		IEnumerator dlFile_Server(string file, FileMoveWatcher.FileType type = FileMoveWatcher.FileType.none, bool permation = false)
		{
			// Only files listed in DLManager's table are fetched; others log an error and leave
			// the image transparent.
			if (DLManager.FileTableContaints (file) == false) {
				Debug.LogError ("FileTableに存在しない : " + file);
				yield break;
			}
			string fullPath = DLManager.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(file));

			using (WWW server = new WWW(fullPath))
			{
                yield return server;
				bundle = server.assetBundle;

				if (bundle != null)
				{
					image.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
					// FileMoveWatcher is told about the file only when a type is given.
					if(type != FileMoveWatcher.FileType.none)
						FileMoveWatcher.Add(type, file);
					// The raw bytes go to the cache, so the next request finds a local file;
					// downloaded sprites are not added to spInfo.
					DLManager.CacheSave(file, server.bytes);
                	bundle.Unload(false);
					Permeation(permation);
				}
			}
		}

		public void RaycastTarget(bool state)
		{
			// Assumes image was set in Awake.
			image.raycastTarget = state;
		}

		virtual public void OnFadeInAfter()
		{
			if (image)
				image.raycastTarget = true;
		}

		virtual public void OnFadeOutBefore()
		{
			if (image)
				image.raycastTarget = false;
		}

		virtual public void FadeIn(){}

		virtual public void FadeOut()
		{
			image.raycastTarget = false;
		}

		/// <summary>
		/// 全部消す
		/// </summary>
		public static void DeleteSprites()
		{
			// Releases every cached entry and empties the dictionary, so later requests load from
			// disk again.
			foreach (var v in spInfo)
			{
				v.Value.Delete();
			}
			spInfo.Clear();	
		}
	}
}
