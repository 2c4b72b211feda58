/*
 * Downloads one asset bundle with WWW from the GameData.Path base, caches its bytes through
 * LoadManager.CacheSave, and reports back through shared counters on BundleFileManager.Instance.
 * The manager increments curFileNum before starting StartDownLoad2 as a coroutine. Every exit path
 * here decrements curFileNum and sets loadResult, which the manager polls. Stalled or failed
 * downloads add this object to the static TimeOutBundleFile list for a retry pass.
 */
using System.Collections;
using torretroLib;
using multi;
using UnityEngine;

namespace LoadAsset
{
	public class BundleFile
	{
		private const int LIMIT_TIME = 5;

		public bool isLoadSucess;

		public bool loadResult;

		public string url;

		public string file_name;

		public string file_ver;

		public IEnumerator StartDownLoad2(string filePath, string fileName, string fileVer)
		{
			using (WWW www = new WWW(SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.Path + filePath))
			{
				float time_ = Time.realtimeSinceStartup;
				// Stored before waiting so that a retry from TimeOutBundleFile can call
				// StartDownLoad2 again with the same arguments.
				this.url = filePath;
				this.file_name = fileName;
				this.file_ver = fileVer;
				while (!www.isDone)
				{
					yield return 0;
					// Gives up only when no progress at all has been reported after five seconds
					// of real time; a slow download that is still moving keeps waiting with no
					// limit.
					if (www.progress == 0f && Time.realtimeSinceStartup - time_ > 5f)
					{
						Debug.Log("timeOutをする");
						BundleFileManager.Instance.curFileNum--;
						BundleFileManager.Instance.TimeOutFileCount++;
						BundleFileManager.TimeOutBundleFile.Add(this);
						this.loadResult = true;
						this.isLoadSucess = false;
						yield break;
					}
				}
				if (string.IsNullOrEmpty(www.error) && www.isDone)
				{
					BundleFileManager.Instance.DLMB += int.Parse(www.bytesDownloaded.ToString());
					LoadManager.CacheSave(this.file_name, www.bytes, fileVer);
					this.isLoadSucess = true;
					www.assetBundle.Unload(false);
					BundleFileManager.Instance.coutDownLoadFile++;
					BundleFileManager.Instance.curFileNum--;
					this.loadResult = true;
					yield break;
				}
				else
				{
					if (!www.isDone)
					{
						Debug.Log("TIME OUT");
						Debug.Log("TimeOut Name = " + filePath);
						BundleFileManager.Instance.curFileNum--;
						BundleFileManager.Instance.TimeOutFileCount++;
						BundleFileManager.TimeOutBundleFile.Add(this);
						this.loadResult = true;
					}
					else
					{
						if (!string.IsNullOrEmpty(www.error))
						{
							Debug.LogError(SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.Path + filePath + "¥n" + www.error);
							BundleFileManager.Instance.curFileNum--;
							BundleFileManager.Instance.TimeOutFileCount++;
							BundleFileManager.TimeOutBundleFile.Add(this);
							this.loadResult = true;
						}
						else
						{
							Debug.LogError("ERROR");
							BundleFileManager.Instance.curFileNum--;
							this.loadResult = true;
						}
					}
				}
				this.isLoadSucess = false;
			}
			yield break;
		}
	}
}
