/*
 * Collects the gimmick tutorial entries named by the first event and passes them to the tutorial
 * manager when the user taps. InitEventInfo parses the comma-separated event_info text and shows
 * this object only when that yields entries. SetWindow_Active then starts EventInfoExecute, which
 * runs the tutorial and allows another tap once it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// ゲームシステム情報（新規ガチャ）画面クラス
/// </summary>
public class HomeEventInfoManager : MonoBehaviour
{
	public TutorialManager TutorialSet;					// ゲーム内用：チュートリアルマネージャーの参照

	private List<string> eventInfoList;
	private bool isTap;

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="events"></param>
	public void InitEventInfo(JSONNode events)
	{
		eventInfoList = new List<string>();

		string t = null;

		// 何かいいイベントがあったら
		if (events.Count > 0)
		{
			// Only the first event's event_info is read; if it is null the method returns with an
			// empty list and leaves the active state as it was.
			t = (string)events[0]["event_info"];
			if (t == null)
			{
				return;
			}
		}
		else
		{
			// なかったら終わり
			gameObject.SetActive(false);
			return;
		}

        // Splits on commas and skips empty pieces and repeats, so a,,b,a yields a then b.
        var split_string = t.Split(","[0]);
		foreach (var s in split_string)
		{
			if (!string.IsNullOrEmpty(s))
			{
				Debug.Log("HomeEventInfoManager: " + s);

				if (!eventInfoList.Contains(s))
				{
					eventInfoList.Add(s);
				}
			}
		}

		// ここはすでにガチャタブがオープンしているはずなので、イベントの有無でオンにしなければいけない
		if (eventInfoList.Count > 0)
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
		
	}

	public void SetWindow_Active()
	{
		if (eventInfoList.Count == 0)
		{
			return;
		}

		if (isTap)
		{
			return;
		}

		// isTap blocks a second tutorial run until EventInfoExecute has finished.
		isTap = true;
		StartCoroutine(EventInfoExecute());
	}

	public IEnumerator EventInfoExecute()
	{
		if (eventInfoList.Count == 0)
		{
			yield break;
		};

		yield return StartCoroutine(this.TutorialSet.StartGimmickTutorial(this.eventInfoList));
		isTap = false;

	}
}
