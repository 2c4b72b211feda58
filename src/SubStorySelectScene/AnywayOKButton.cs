/*
 * Sends the request that commits the chosen story once the user confirms, then routes the server
 * reply to the finish window or back out. OnTap reads the scenario and story chosen through
 * SelectedObjectManager and asks the story window for the story after the selected one. When that
 * next story has Type 2 it posts to storyBulkBuyAPI, otherwise to storyStartReadingAPI with the
 * story id added. Each reply handler runs APIErrorCheck first. On success it copies evi and
 * event-point values into PlayerData and opens the finish window; on failure it closes the confirm
 * and mini-story windows and re-enables the controls.
 */
using System;
using torretroLib;
using DG.Tweening;
using LitJson;
using multi;
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
	public class AnywayOKButton : MonoBehaviour
	{
		[SerializeField]
		private MiniStoryWindowCtrl miniStoryWindowCtrl;

		[SerializeField]
		private ConfirmWindowCtrl confirmWindowCtrl;

		[SerializeField]
		private FinishWindowCtrl finishWindowCtrl;

		/// <summary>
		/// Both branches send the same uid and a JSON params string; the bulk-buy params carry only
		/// scenarioId, while the start-reading params also carry storyId.
		/// </summary>
		public void OnTap()
		{
			WWWForm wWWForm = new WWWForm();
			JsonData jsonData = new JsonData();
			jsonData["scenarioId"] = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Id;
			StoryInfo mStoryInfo = SelectedObjectManager.Instance.MStoryButton.GetComponent<StoryButton>().mStoryInfo;
			StoryWindowCtrl storyWindowCtrl = WindowsManager.Instance.CtrlDic[2] as StoryWindowCtrl;
			// Without a StoryWindowCtrl under key 2, no request is sent and nothing in this
			// component changes.
			if (storyWindowCtrl == null)
			{
				return;
			}
			StoryInfo storyInfo = storyWindowCtrl.nextStoryInfo(mStoryInfo);
			if (storyInfo != null && storyInfo.Type == 2)
			{
				wWWForm.AddField("uid", SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.Uid);
				wWWForm.AddField("params", jsonData.ToJson());
				base.StartCoroutine(NetworkManager.Post(new UnityEngine.Events.UnityAction<SimpleJSON.JSONNode>(this.OnFinishBulkBuy), wWWForm, "storyBulkBuyAPI", 0));
			}
			else
			{
				jsonData["storyId"] = SelectedObjectManager.Instance.MStoryButton.GetComponent<StoryButton>().mStoryInfo.Id;
				wWWForm.AddField("uid", SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.Uid);
				wWWForm.AddField("params", jsonData.ToJson());
				base.StartCoroutine(NetworkManager.Post(new UnityEngine.Events.UnityAction<SimpleJSON.JSONNode>(this.OnFinishSatartReading), wWWForm, "storyStartReadingAPI", 0));
			}
		}

		private void OnFinishBulkBuy(SimpleJSON.JSONNode data)
		{
			if (SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, string.Empty))
			{
				SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo.Intimacy = data["story_bulk_buy"]["scenario_intimacy"].AsInt;
				SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.CurEvi = data["player"]["evi"].AsInt;
				// Stored event points are the returned total minus the cost, e.g. eventPoint 50
				// and costEventPoint 10 give 40.
				SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.CurEventPoint = data["player"]["eventPoint"].AsInt - data["player"]["costEventPoint"].AsInt;
				this.finishWindowCtrl.OpenWindow();
			}
			else
			{
				this.confirmWindowCtrl.OnTapBack();
				this.miniStoryWindowCtrl.OnTapBack();
				// On failure this button and the mini-story controls are made interactable again,
				// so they can be tapped once more.
				base.gameObject.GetComponent<Button>().interactable = true;
				this.miniStoryWindowCtrl.setInteractable(true);
			}
		}

		private void OnFinishSatartReading(SimpleJSON.JSONNode data)
		{
			if (SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, string.Empty))
			{
				this.miniStoryWindowCtrl.setInteractable(false);
				SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.CurEvi = data["player"]["evi"].AsInt;
				// Event points update only when the reply has an event_story_point object;
				// otherwise CurEventPoint keeps its earlier value.
				if (data["event_story_point"].AsObject != null)
				{
					SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.CurEventPoint = data["event_story_point"]["event_point"].AsInt - data["event_story_point"]["cost_event_point"].AsInt;
				}
				this.finishWindowCtrl.OpenWindow();
			}
			else
			{
				this.confirmWindowCtrl.OnTapBack();
				this.miniStoryWindowCtrl.OnTapBack();
				base.gameObject.GetComponent<Button>().interactable = true;
				this.miniStoryWindowCtrl.setInteractable(true);
			}
		}
	}
}
