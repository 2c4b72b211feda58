/*
 * Drives the asset bundle update: it fetches and parses the server manifests, works out which
 * bundles are missing from the cache, and downloads them with a cap on concurrent transfers
 * followed by one retry pass. ReadManifest must run before StartDL. It sets GameData.Path and
 * sizes bundleFiles from GameData.KeyNames as they stand after its CacheCheck loop. BundleFile
 * shares curFileNum, TimeOutFileCount, DLMB and the static TimeOutBundleFile list with this class.
 * CheckTimeOut watches the failure count and, past a threshold, stops downloading and opens the
 * timeout error window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using torretroLib;
using multi;
using UnityEngine;

namespace LoadAsset
{
	public class BundleFileManager : MonoBehaviour
	{
		public enum CSVLabel
		{
			FileName,
			Version,
			Contents,
			Path,
			URL
		}

		public delegate void OnComplete();

		public static BundleFileManager Instance;

		public const string Extension = ".csv";

		public const char SplitChar = ',';

		public bool usualLoad;

		/// <summary>
		/// Concurrency cap for DownLoadStart. Awake overrides the initializer to 4, and the retry
		/// pass uses half of whatever value is set.
		/// </summary>
		[HideInInspector]
		public int MaxFileNum = 30;

		IEnumerator DLStart;

		[HideInInspector]
		public int coutDownLoadFile;

		/// <summary>
		/// Downloads currently in flight: incremented here before each StartDownLoad2 starts, and
		/// decremented by BundleFile on every way it finishes.
		/// </summary>
		[HideInInspector]
		public int curFileNum;

		public static bool IsDownLoadEnd = false;

		public static bool IsWaitBundleLoading = true;

		private string CommentString = "//";

		private TextAsset textAsset;

		private List<List<string>> data = new List<List<string>>();

		private bool isReadFromDisc;

		[SerializeField]
		private string path;

		private bool dlSucess;

		private BundleFile[] bundleFiles;

		[HideInInspector]
		public long DLMB;

		private bool isTimeOutOpenWindow;

		public int TimeOutFileCount;

		private bool dlManifestSucess;

		public static List<BundleFile> TimeOutBundleFile = new List<BundleFile>();

		private string platform = string.Empty;

		private void Awake()
		{
			QualitySettings.vSyncCount = 0;
			Application.targetFrameRate = 60;
			SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.KeyNames.Clear();
			TimeOutBundleFile.Clear();
			this.textAsset = null;
			this.data = new List<List<string>>();
			this.CommentString = "-";
			LoadManager.CreateDirectry();
			BundleFileManager.Instance = this;
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			this.MaxFileNum = 4;
		}

		private TextReader CreateTextReader(string fileName)
		{
			if (this.isReadFromDisc)
			{
				return new StreamReader(this.textAsset.text);
			}
			this.textAsset = (Resources.Load(fileName) as TextAsset);
			return new StringReader(this.textAsset.text);
		}

		/// <summary>
		/// Polls every sec seconds. Once more than failedCount bundles have failed, it opens the
		/// error window a single time and the loop ends, because isTimeOutOpenWindow stays true.
		/// Example: with failedCount 3, the first poll that sees 4 failures triggers it.
		/// </summary>
		public IEnumerator CheckTimeOut(float sec, int failedCount)
		{
			while (!this.isTimeOutOpenWindow)
			{
				yield return new WaitForSeconds(sec);
				if (this.TimeOutFileCount > failedCount && !this.isTimeOutOpenWindow)
				{
					this.isTimeOutOpenWindow = true;
					this.erroWindowOpen();
				}
			}
			yield break;
		}

		private void erroWindowOpen()
		{
			this.StopDL();
			SingletonMonoBehaviour<SceneDataManager>.Instance.ErrorWindow.Execute(ERROR_TYPE.Timeout);
		}

		/// <summary>
		/// Keeps isTimeOutOpenWindow true, so CheckTimeOut exits at once instead of reopening the
		/// window; only the failure count is reset.
		/// </summary>
		public void CloseErrorWindow()
		{
			this.isTimeOutOpenWindow = true;
			this.TimeOutFileCount = 0;
		}

		public void UsualDownLoad()
		{
			StartDL();
		}

		/// <summary>
		/// Runs LoadManager.GetManifest as a nested coroutine and casts the last value it yielded
		/// to bool. When that value is false, it shows a serious error and hides the download
		/// indicator.
		/// </summary>
		public IEnumerator DLManifest()
		{
			yield return 0;
			IEnumerator dlManifest = SingletonMonoBehaviour<LoadManager>.Instance.GetManifest();
			yield return 0;
			Debug.Log("Start_Manifest");
			yield return StartCoroutine(dlManifest);
			this.dlManifestSucess = (bool)dlManifest.Current;
			if (!this.dlManifestSucess)
			{
				SingletonMonoBehaviour<SceneDataManager>.Instance.ErrorWindow.Execute(ERROR_TYPE.Serious);
				SingletonMonoBehaviour<SceneDataManager>.Instance.DownLoadingHide();
				yield return false;
				yield break;
			}
			yield break;
		}

		public IEnumerator ReadManifest()
		{
			IEnumerator firstLoad = loadURLManifest();

			yield return StartCoroutine(firstLoad);

			this.dlSucess = (bool)firstLoad.Current;

			if (!this.dlSucess)
			{
				Debug.LogError("<color=\"red\">ReadManifest Failed!</color>");
				SingletonMonoBehaviour<SceneDataManager>.Instance.ErrorWindow.Execute(ERROR_TYPE.Serious);
				SingletonMonoBehaviour<SceneDataManager>.Instance.DownLoadingHide();
				yield return false;
				yield break;
			}

			platform = "Android";

			SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.Path = SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.DLURLPath + "/" + platform + "/";
			SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.KeyNames.Clear();
			SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.BundleFile.Clear();
			char[] kugiri = new char[]
			{
				'\r',
				'\n'
			};

			// Splitting on CR and LF separately turns each CRLF into an extra empty entry; the
			// loops below skip empty lines and lines that start with a tab.
			string[] layoutInfo = LoadManager.layout.Split(kugiri);
			string[] deleteLayoutInfo = LoadManager.deletelayout.Split(kugiri);

			Debug.Log("UpdateFileName : " + PlayerPrefs.GetString("update_file"));

			// The update window runs only when the stored update_file URL differs from
			// LoadManager.fileUrl and isTutorial is nonzero. It deletes the entries in the delete
			// layout and checks the layout entries before the loading display returns.
			if (PlayerPrefs.GetString("update_file") != LoadManager.fileUrl && SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isTutorial != 0)
			{
				Debug.Log("Check");

				SingletonMonoBehaviour<SceneDataManager>.Instance.NowLoadingHide();

				yield return StartCoroutine(SingletonMonoBehaviour<UpdateCacheCheckWindow>.Instance.WindowOpen(false));
				yield return StartCoroutine(SingletonMonoBehaviour<UpdateCacheCheckWindow>.Instance.DeleteCacheFile(deleteLayoutInfo));
				yield return StartCoroutine(SingletonMonoBehaviour<UpdateCacheCheckWindow>.Instance.Check(layoutInfo));
				yield return StartCoroutine(SingletonMonoBehaviour<UpdateCacheCheckWindow>.Instance.WindowClose());

				SingletonMonoBehaviour<SceneDataManager>.Instance.NowLoadingAppear();
			}
			for (int i = 0; i < layoutInfo.Length; i++)
			{
				if (!layoutInfo[i].StartsWith("\t") && !(layoutInfo[i] == string.Empty))
				{
					string[] eachInfo = layoutInfo[i].Split(new char[]
					{
						"\t"[0]
					});
					LoadManager.CacheCheck(eachInfo[0]);
				}
			}
			Debug.Log("キャッシュチェック終了");
			// With a count of zero, bundleFiles is not reassigned here, and DownLoadStart treats a
			// null array as nothing to download.
			int count = SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.KeyNames.Count;
			if (count > 0)
			{
				this.bundleFiles = new BundleFile[count];
			}
			Debug.Log("ファイルが存在しない数 : " + count);
			yield return true;
		}

		IEnumerator loadURLManifest()
		{
			yield return StartCoroutine(SingletonMonoBehaviour<LoadManager>.Instance.ReadScenarioTxt());
			yield return StartCoroutine(SingletonMonoBehaviour<LoadManager>.Instance.loadCSV());
			yield return StartCoroutine(SingletonMonoBehaviour<LoadManager>.Instance.loadDeleteFileInfo());

			yield return true;
		}

		/// <summary>
		/// Takes the first tab column of each layout line, splits it on dots, and parses the third
		/// part as a version; only values above 1 are passed to CacheCheckVersion. Example: "a.b.3"
		/// calls CacheCheckVersion("a", 3). Entries with fewer than three dot parts throw.
		/// update_file then records the current manifest URL, which ReadManifest compares against.
		/// </summary>
		private void Check(string[] layoutInfo)
		{
			for (int i = 0; i < layoutInfo.Length; i++)
			{
				if (!layoutInfo[i].StartsWith("\t") && !(layoutInfo[i] == string.Empty))
				{
					string[] eachInfo = layoutInfo[i].Split(new char[]
					{
						"\t"[0]
					});
					string[] versionInfo = eachInfo[0].Split(new char[]
					{
						'.'
					});
					if (int.Parse(versionInfo[2]) > 1)
					{
						LoadManager.CacheCheckVersion(versionInfo[0], int.Parse(versionInfo[2]));
					}
				}
			}
			PlayerPrefs.SetString("update_file", LoadManager.fileUrl);
			PlayerPrefs.Save();
		}

		public void StartDL()
		{
			DLStart = DownLoadStart();
			StartCoroutine(DLStart);
			return;
		}

		public void StopDL()
		{
			StopCoroutine(DLStart);
			return;
		}

		public IEnumerator DownLoadStart()
		{
			int counter = 0;
			int max = 0;
			if (bundleFiles != null)
				max = bundleFiles.Length;

			while (counter < max)
			{
				IsWaitBundleLoading = false;
				while (this.curFileNum >= this.MaxFileNum)
				{
					yield return null;
				}

				this.bundleFiles[counter] = new BundleFile();
				this.curFileNum++;
				// Each KeyNames entry is split on '-' into path, name and version. Only the first
				// three parts are used, and an entry with fewer than three parts throws here.
				string[] fileName = SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.KeyNames[counter].Split(new char[]
				{
					'-'
				});
				StartCoroutine(this.bundleFiles[counter].StartDownLoad2(fileName[0], fileName[1], fileName[2]));

				counter++;
			}

			// Waits until every first attempt has set loadResult, whether it succeeded or failed,
			// before the retry pass starts.
			int i = 0;
			while (i < counter)
			{
				while (!this.bundleFiles[i].loadResult)
				{
					yield return null;
				}
				i++;
			}

			yield return StartCoroutine(startAddFile());
			yield return StartCoroutine(isDownLoadEnd());

			SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.KeyNames.Clear();
			yield break;
		}

		private IEnumerator startAddFile()
		{
			// Retries run at half the cap, so a cap of 4 allows at most 2 retries at once. The
			// loop re-reads Count on each pass, so a retry that fails while the loop is still
			// running is appended to the list and picked up again before Clear.
			int maxFileNum = this.MaxFileNum / 2;

			for (int i = 0; i < TimeOutBundleFile.Count; i++)
			{
				while (this.curFileNum >= maxFileNum)
				{
					yield return null;
				}

				this.curFileNum++;
				StartCoroutine(TimeOutBundleFile[i].StartDownLoad2(TimeOutBundleFile[i].url, TimeOutBundleFile[i].file_name, TimeOutBundleFile[i].file_ver));
			}
			TimeOutBundleFile.Clear();
			yield break;
		}

		private IEnumerator isDownLoadEnd()
		{
			int max = SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.KeyNames.Count;
			int i = 0;
			while (i < max)
			{
				// Waits for success, or until no download is still running.
				while (!this.bundleFiles[i].isLoadSucess && this.curFileNum > 0)
				{
					yield return null;
				}
				i++;
			}
			// Completion is published through the static flag. After this coroutine returns,
			// DownLoadStart clears KeyNames.
			BundleFileManager.IsDownLoadEnd = true;
			SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.BundleFile.Clear();
			SingletonMonoBehaviour<SceneDataManager>.Instance.DownLoadingHide();
			yield break;
		}
	}
}
