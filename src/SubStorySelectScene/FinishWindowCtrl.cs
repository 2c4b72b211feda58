/*
 * Shows the completion window after a story purchase or start, and on request reloads the
 * scenario's story list. OpenStory posts the selected scenario id to storyAPI. On a successful
 * reply, OnFinish hands the data to the story window's ResetWindow coroutine and closes this
 * window, the confirm window and the mini-story window.
 */
using System.Collections.Generic;
using torretroLib;
using DG.Tweening;
using LitJson;
using multi;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
	public class FinishWindowCtrl : WindowCtrl
	{
		[SerializeField]
		private WindowAnimation window;

		[SerializeField]
		private MiniStoryWindowCtrl miniStoryWindowCtrl;

		[SerializeField]
		private ConfirmWindowCtrl confirmWindowCtrl;

		public StoryInfo mStoryInfo = new StoryInfo();

		public void OpenWindow()
		{
			this.window.WindowOpenAnimation();
		}

		public void OpenStory()
		{
			List<int> list = new List<int>();
			WWWForm wWWForm = new WWWForm();
			JsonData jsonData = new JsonData();
			jsonData["scenarioId"] = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Id;
			Debug.Log("senarioID : " + jsonData["scenarioId"]);
			wWWForm.AddField("uid", SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.Uid);
			wWWForm.AddField("params", jsonData.ToJson());
			base.StartCoroutine(NetworkManager.Post(new UnityEngine.Events.UnityAction<SimpleJSON.JSONNode>(this.OnFinish), wWWForm, "storyAPI", 0));
		}

		/// <summary>
		/// The success path looks up the confirm window under key 13, the value ConfirmWindowCtrl
		/// reports as its id, and casts it. If no StoryWindowCtrl is found under key 2, it returns
		/// with every window left open.
		/// </summary>
		public void OnFinish(SimpleJSON.JSONNode data)
		{
			if (SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, string.Empty))
			{
				StoryWindowCtrl storyWindowCtrl = WindowsManager.Instance.CtrlDic[2] as StoryWindowCtrl;
				if (storyWindowCtrl == null)
				{
					return;
				}
				base.StartCoroutine(storyWindowCtrl.ResetWindow(data));
				this.window.WindowCloseAnimation();
				((ConfirmWindowCtrl)WindowsManager.Instance.CtrlDic[13]).OnTapBack();
				this.miniStoryWindowCtrl.Close();
			}
			else
			{
				Debug.Log("とりま解放でエラー");
				this.window.WindowCloseAnimation();
				this.confirmWindowCtrl.OnTapBack();
				this.miniStoryWindowCtrl.Close();
			}
		}
	}
}
