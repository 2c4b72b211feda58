/*
 * Static helpers that send Unity Analytics custom events as a name plus a dictionary of values.
 * Every stage and skill helper returns early when the stage data is in debug mode, while the home
 * and leader character events are sent regardless. Stage values are reported as "stage" followed
 * by the given name, and clear and failed results each produce two events: a shared one keyed by
 * stage and a per-stage one carrying the scores.
 */
using torretroLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

namespace multi
{
	public class UnityAnalytics : MonoBehaviour {

		/// <summary>
		/// For stagename "3" this sends "Puzzle Load" with stageNumber "stage3".
		/// </summary>
		public static void StageLoadEvent(string stagename)
		{
			if (SceneDataManager.Instance.StageData.isDebug)
				return;
			string EventName = "Puzzle Load";
			var EventValue = new Dictionary<string, object> {
				{"stageNumber", "stage" + stagename},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);
		}

		/// <summary>
		/// Sends "Puzzle Clear" with the stage, then an event named like "Stage3 Clear" with score,
		/// evi and restOfTurn.
		/// </summary>
		public static void StageClearEvent(string stagename, int score, int evi, int restTurn)
		{
			if (SceneDataManager.Instance.StageData.isDebug)
				return;
			string EventName = "Puzzle Clear";
			var EventValue = new Dictionary<string, object> {
				{"stageNumber", "stage" + stagename},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);

			EventName = "Stage" + stagename + " Clear";
			EventValue = new Dictionary<string, object> {
				{"score", score},
				{"evi", evi},
				{"restOfTurn", restTurn},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);
		}

		/// <summary>
		/// Same two-event pattern as a clear, without the remaining-turn value.
		/// </summary>
		public static void StageFailedEvent(string stagename, int score, int evi)
		{
			if (SceneDataManager.Instance.StageData.isDebug)
				return;
			string EventName = "Puzzle Failed";
			var EventValue = new Dictionary<string, object> {
				{"stageNumber", "stage" + stagename},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);

			EventName = "Stage" + stagename + " Failed";
			EventValue = new Dictionary<string, object> {
				{"score", score},
				{"evi", evi},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);
		}

		/// <summary>
		/// Sends one event holding only the stageNumber value.
		/// </summary>
		public static void StageGameOverEvent(string stagename, int score, int evi)
		{
			if (SceneDataManager.Instance.StageData.isDebug)
				return;
			string EventName = "Puzzle GameOver";
			var EventValue = new Dictionary<string, object> {
				{"stageNumber", "stage" + stagename},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);
		}

		/// <summary>
		/// Sends only the per-stage event, named like "Stage3 Continue".
		/// </summary>
		public static void StageContinueEvent(string stagename, int score, int evi)
		{
			if (SceneDataManager.Instance.StageData.isDebug)
				return;
			string EventName = "Stage" + stagename + " Continue";
			var EventValue = new Dictionary<string, object> {
				{"score", score},
				{"evi", evi},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);
		}

		public static void SkillUse(string skillName,string characterName)
		{
			if (SceneDataManager.Instance.StageData.isDebug)
				return;
			string EventName = "Puzzle SubSkill";
			var EventValue = new Dictionary<string, object> {
				{"Character", characterName},
				{"SkillName", skillName},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);
		}

		/// <summary>
		/// Has no debug check, so it is sent in every mode.
		/// </summary>
		public static void HomeCharacterEvent(string characterName)
		{
			string EventName = "Home Character";
			var EventValue = new Dictionary<string, object> {
				{"Character", characterName},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);
		}

		public static void LeaderCharacterEvent(string characterName)
		{
			string EventName = "Leader Character";
			var EventValue = new Dictionary<string, object> {
				{"Character", characterName},
			};
			UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventValue);
		}
	}
}
