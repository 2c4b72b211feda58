/*
 * Keeps the notices parsed from the home reply and rebuilds the list rows from them each time the
 * window opens. Each row is a clone of ElementObj, which stays inside the content as the template.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// お知らせウィンドウ：ホームで受け取ったお知らせ(NoticeInfo)を一覧にする
/// </summary>
public class InfoWindow : MonoBehaviour
{
	public WindowAnimation winAnim;
	public InfoWindowElement ElementObj;
	public Transform ContentTransform;

	public List<NoticeInfo> notices = new List<NoticeInfo>();

	public void Init(JSONNode data)
	{
		notices.Clear();
		for (int i = 0; i < data.Count; i++)
		{
			notices.Add(new NoticeInfo(data[i]));
		}
	}

	public void SetWindow_Active()
	{
		// Earlier clones are destroyed but the template is kept, so opening the window twice never
		// doubles the rows; Destroy takes effect at the end of the frame.
		foreach (Transform child in ContentTransform)
		{
			if (child.gameObject != ElementObj.gameObject)
			{
				Destroy(child.gameObject);
			}
		}
		foreach (NoticeInfo notice in notices)
		{
			InfoWindowElement element = Instantiate(ElementObj);
			element.gameObject.SetActive(true);
			element.transform.SetParent(ContentTransform, false);
			element.notice = notice;
			Text title = element.GetComponentInChildren<Text>(true);
			if (title != null)
			{
				title.text = notice.Title;
			}
		}
		gameObject.SetActive(true);
		winAnim.Init();
		winAnim.WindowOpenAnimation();
	}

	public void SetWindow_InActive()
	{
		winAnim.WindowCloseAnimation();
	}
}
