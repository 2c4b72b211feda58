using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using multi;

/// <summary>
/// Shows tutorial slides one after another, a tap for each. A slide is a sprite in the cached
/// asset bundle of the same name (asset "(name).png"), as the other tutorials load them; one not in
/// the cache is fetched by its file table path, as GameManager fetches a puzzle background.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public GameObject SlideRoot;
	public Image SlideImage;

	// A tap still held from the screen before must not skip the first slide.
	WaitForSeconds tapGuard = new WaitForSeconds(0.3f);

	//パズル中・ホームのギミック説明
	public IEnumerator StartGimmickTutorial(List<string> files)
	{
		return StartTutorial(files);
	}

	//マップのチュートリアル
	public IEnumerator StartTutorial(List<string> files)
	{
		SlideRoot.SetActive(true);
		for (int i = 0; i < files.Count; i++)
		{
			yield return StartCoroutine(LoadSlide(files[i]));
			yield return tapGuard;
			while (!Input.GetMouseButtonDown(0))
			{
				yield return null;
			}
		}
		SlideRoot.SetActive(false);
	}

	/// <summary>
	/// A slide that fails to load is logged and shown with the previous sprite, so the sequence
	/// still ends.
	/// </summary>
	IEnumerator LoadSlide(string file)
	{
		string path = SceneDataManager.Instance.GameData.CachePath + file;
		using (WWW www = new WWW(File.Exists(path) ? "file://" + path : DLManager.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(file))))
		{
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null)
			{
				SlideImage.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", file));
				bundle.Unload(false);
			}
			else
			{
				Debug.LogError("TutorialManager: Fail to Load: " + file);
			}
		}
	}
}
