/*
 * Runs the window for choosing a cache location. Open shows it and yields until finished.
 * Persisten or Temporary stores the choice in PlayerPrefs, swaps the confirm window's background
 * sprite, and clears the other location. If LoadManager reports files there, the confirm window
 * stays open until it reports deletion complete, then another 1.5 seconds. Close ends the window
 * and releases Open's wait.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace multi
{
	public class CacheSelectionController : MonoBehaviour
	{
		[SerializeField] WindowAnimation window;
		[SerializeField] CacheDeleteConfirmWindow confirm;

		string pathName = string.Empty;
		private string cachePathName;
		bool isFinish;

		Image bg_img;

		private void Awake()
		{
			// The confirm window must carry an Image component, since its sprite is replaced by
			// each choice.
			bg_img = confirm.GetComponent<Image>();
		}

		public IEnumerator Open()
		{
			gameObject.SetActive(true);
			confirm.gameObject.SetActive(false);
			window.Init();
			window.WindowOpenAnimation();
			while (!isFinish) { yield return 0; }

			// Resetting the flag after the wait lets the window be opened again later.
			isFinish = false;
			Debug.Log("キャッシュチェックの終了");
		}

		public void Persisten()
		{
			pathName = "Persisten";

			bg_img.sprite = Resources.Load("cash0" + 2 + "_window", typeof(Sprite)) as Sprite;

			CacheCheck();
		}

		public void Temporary()
		{
			pathName = "Temporary";

			bg_img.sprite = Resources.Load("cash0" + 1 + "_window", typeof(Sprite)) as Sprite;

			CacheCheck();
		}
		private void CacheCheck()
		{
			PlayerPrefs.Save();

			if (pathName == "Persisten")
			{
				Debug.Log("内部データを削除");
				PlayerPrefs.SetString("Android_cachePath", "Persisten");
				// Choosing Persisten clears the temporary cache folder, and choosing Temporary
				// clears persistentDataPath.
				StartCoroutine(deleteCache(Application.temporaryCachePath + "/cache", true));
			}
			else if (pathName == "Temporary")
			{
				Debug.Log("外部データを削除");
				PlayerPrefs.SetString("Android_cachePath", "Temporary");
				StartCoroutine(deleteCache(Application.persistentDataPath, false));
			}
		}

		IEnumerator deleteCache(string path, bool temp)
		{
			if (LoadManager.ExistsInCacheFolder(path))
			{
				confirm.Open(CacheDeleteConfirmWindow.Type.Game);
				while (!confirm.DeleteComp()) { yield return 0; }
				yield return new WaitForSeconds(1.5f);
				confirm.Close();
			}
			Close();
		}

		public void Close()
		{
			window.WindowCloseAnimation();
			isFinish = true;
		}
	}
}
