using UnityEngine;
using System.IO;
using System;
using Utage;
using System.Linq;
using UnityEngine.UI;
using System.Collections;
using multi;

namespace LoadAsset
{	
	public class CacheDelete : MonoBehaviour
	{	
		public enum Type
		{
			Cache,
			Scenario
		}

		public static CacheDelete cacheDel;
		[SerializeField] Text loadprogress;
		[SerializeField] Image loadgage;
		[SerializeField] WindowAnimation window;
		bool is_temp;
		public bool DeleteComp = false;

		private static string[] savedFileNames = new string[] { String.Empty };

		public int deleteNumAtOnce = 50;

		void Awake()
		{
			cacheDel = this;
		}

		public IEnumerator OpenWindow()
		{
			window.WindowOpenAnimation();
			yield return new WaitForSeconds(0.5f);
		}

		
		public void StartCacheDelete(bool temp)
		{	
			is_temp = temp;
			if(is_temp == true)
				StartCoroutine(temporaryCacheDel());
			else
				StartCoroutine(persistentDataDel());
		}
		
		/// <summary>
		/// Deletes the persistent data.
		/// </summary>
		private IEnumerator persistentDataDel()
		{
			if (Directory.Exists(Application.persistentDataPath)) {
				string[] files = Directory.GetFiles (Application.persistentDataPath, "*", SearchOption.AllDirectories);

				yield return StartCoroutine (cacheDelete (Application.persistentDataPath, files));
			}	
			window.WindowCloseAnimation();
			cacheDel.DeleteComp = true;
		}

		/// <summary>
		/// Deletes the temporary cache.
		/// </summary>
		private IEnumerator temporaryCacheDel()
		{
			if(Directory.Exists(Application.persistentDataPath)){
				string[] files = Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories);

				yield return StartCoroutine(cacheDelete(Application.persistentDataPath, files));
			}
			window.WindowCloseAnimation();
			#if !UNITY_IOS
			// 差分ファイルをバージョン情報なくして消失 この直下
			if(Directory.Exists(LoadManager.CacheVerPath)){
				string[] files = Directory.GetFiles(LoadManager.CacheVerPath, "*", SearchOption.AllDirectories);

				yield return StartCoroutine(cacheDelete(LoadManager.CacheVerPath, files));
			}
			#endif
			// 展開したファイルがキャッシュに吐かれるので
			if(Directory.Exists(Application.temporaryCachePath + "/cache")){
				string[] files = Directory.GetFiles(Application.temporaryCachePath + "/cache", "*", SearchOption.AllDirectories);

				yield return StartCoroutine(cacheDelete(Application.temporaryCachePath + "/cache", files));
			}
			window.WindowCloseAnimation();
			cacheDel.DeleteComp = true;
		}

		/// <summary>
		/// シナリオファイルを削除
		/// </summary>
		public void StartScenarioDelete()
		{	
			if(Directory.Exists(FileIOManagerBase.SdkTemporaryCachePath)){
				string[] files = Directory.GetFiles(FileIOManagerBase.SdkTemporaryCachePath, "*", SearchOption.AllDirectories);

				StartCoroutine(scenarioDelete(FileIOManagerBase.SdkTemporaryCachePath, files));
			}
			if(Directory.Exists(FileIOManagerBase.SdkPersistentDataPath)){
				string[] files = Directory.GetFiles(FileIOManagerBase.SdkPersistentDataPath, "*", SearchOption.AllDirectories);

				StartCoroutine(scenarioDelete(FileIOManagerBase.SdkPersistentDataPath, files));
			}
		}

		/// <summary>
		/// 削除実行
		/// </summary>
		/// <param name="dir"></param>
		/// <param name="files"></param>
		/// <returns></returns>
		private IEnumerator cacheDelete(string dir, string[] files)
		{
			loadgage.fillAmount = 0;
			loadprogress.text = "0%";

			files = files.Where(filepath => 
			{
				return !savedFileNames.Contains(Path.GetFileName(filepath));
			}).ToArray();

			Debug.Log("cacheDelfiles : " + files.Length);

			for (int i = 0; i < files.Length; i++) 
			{
				if (i % deleteNumAtOnce == 0){
					Debug.Log ("Deleting: " + ((float)i / (float)files.Length) * 100.0f + "%");
					float floatNum = ((float)i / (float)files.Length) * 100.0f;
					loadprogress.text = Mathf.Floor(floatNum).ToString() + "%" ;
					loadgage.fillAmount = (float)i / (float)files.Length;
					yield return null;
				}
				File.Delete (files [i]);
			}

			loadgage.fillAmount = 1;
			loadprogress.text = "100%";
			yield return null;
			Debug.Log("close");
		}

		private IEnumerator scenarioDelete(string dir, string[] files)
		{
			Debug.Log ("scenarioDelete");
			for (int i = 0; i < files.Length; i++) 
			{
				if (i % deleteNumAtOnce == 0) 
				{
					Debug.Log ("Deleting: " + ((float)i / (float)files.Length) * 100.0f + "%");
					yield return null;
				}
				File.Delete (files [i]);
			}
			yield return null;
			if(Directory.Exists(dir))
				Directory.Delete (dir, true);
		}

		/// <summary>
		/// Determines whether this instance is deleted completely.
		/// </summary>
		/// <returns><c>true</c> if this instance is deleted completely; otherwise, <c>false</c>.</returns>
		public bool isDeletedCompletely(Type type)
		{

			switch (type) {
			case Type.Cache:
				if (is_temp) {
					string[] temp_files = Directory.Exists(Application.temporaryCachePath + "/cache") ? Directory.GetFiles(Application.temporaryCachePath + "/cache", "*", SearchOption.AllDirectories) : new string[0];
					// ダウンロードバージョン情報をみる
					string[] temp2_files = Directory.Exists(Application.temporaryCachePath + "/cachever") ? Directory.GetFiles(Application.temporaryCachePath + "/cachever", "*", SearchOption.AllDirectories) : new string[0];
					if (temp_files.Length <= savedFileNames.Length && temp2_files.Length <= savedFileNames.Length) {
						return true;
					} else {
						return false;
					}
				} else {
					string[] files = Directory.GetFiles(Application.persistentDataPath, "*", SearchOption.AllDirectories);
					// UploadVersionInfo.csvが消えずに残るのでplus + 100
					if (files.Length <= savedFileNames.Length + 100) {
						return true;
					} else {
						return false;
					}
				}
			case Type.Scenario:
				string[] filesSc = new string[0];
				filesSc = Directory.Exists (FileIOManagerBase.SdkTemporaryCachePath) ? Directory.GetFiles (FileIOManagerBase.SdkTemporaryCachePath, "*", SearchOption.AllDirectories) : filesSc;
				Debug.Log ("Directory.Exists(FileIOManager.SdkTemporaryCachePath): " + System.IO.Directory.Exists (FileIOManagerBase.SdkTemporaryCachePath));
				if (System.IO.Directory.Exists (FileIOManagerBase.SdkTemporaryCachePath) && filesSc.Length > 0) {
					return false;
				} else {
					return true;
				}
			default:
				Debug.LogError ("Error");
				return false;
			}
		}

		/// <summary>
		/// Determines whether this instance is temporaty.
		/// </summary>
		/// <returns><c>true</c> if this instance is temporaty; otherwise, <c>false</c>.</returns>
		public bool isTemporaty()
		{
			return this.is_temp;
		}
	}
}
