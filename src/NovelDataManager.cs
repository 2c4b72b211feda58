/*
 * ScriptableObject asset that holds the current novel scenario selection. Init copies the
 * character, scenario and story data from the objects held by SelectedObjectManager. Next then
 * advances CurrentStory through the story list of the scene data manager.
 */
using SubStorySelectScene;
using torretroLib;
using multi;

using UnityEngine;
using System.Collections.Generic;



[CreateAssetMenu]
public class NovelDataManager : ScriptableObject {
	[Header("ノベルデータ")]
	[Header("キャラクターデータ")]
	public int CharacterId;

	[Header("シナリオデータ")]
	public int ScenarioId;
	public int ScenarioType;
	public int ScenarioNo;

	public string StartFile;

	public int StoryType;

	public int Intimacy;

	public bool neverReview;

	public int No;

	[Header("ストーリーデータ")]
	private StoryInfosData storyInfosData_;

	public SubStorySelectScene.StoryInfo CurrentStory;

  	public Dictionary<int, string> scenarioPath = new Dictionary<int, string>();

	public string ScenarioTitle = string.Empty;
	public string G_Background = string.Empty;

	/// <summary>
	/// Appends a story number to ScenarioTitle, using CurrentStory.No when a story is set and the
	/// No field otherwise; for example, title "Ch" with story 3 gives "Ch3".
	/// </summary>
	public string TitleName {
		get {
			if (CurrentStory != null)
				return ScenarioTitle + CurrentStory.No;
			return ScenarioTitle + No;
		}
	}

	/// <summary>
	/// SelectedObjectManager must already hold story, scenario and character objects that carry
	/// these components.
	/// </summary>
	public void Init() {
		CurrentStory = SelectedObjectManager.Instance.MStoryButton.GetComponent<StoryButton>().mStoryInfo;

		ScenarioInfo scenarioInfo = SelectedObjectManager.Instance.MScenarioButton.GetComponent<ScenarioButton>().MScenarioInfo;

		SubStorySelectScene.Character character = SelectedObjectManager.Instance.MCharacter.GetComponent<SubStorySelectScene.Character>();

		CharacterId = character.Id;

		ScenarioId = scenarioInfo.Id;
		ScenarioType = scenarioInfo.scenarioType;

		Intimacy = scenarioInfo.Intimacy;
	}

	/// <summary>
	/// Reads CurrentStory.No first, so CurrentStory must be non-null; the next story is both stored
	/// and returned.
	/// </summary>
	public SubStorySelectScene.StoryInfo Next() {
		return CurrentStory = torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.StoryInfo.GetNext(CurrentStory.No);
	}
}
