/*
 * Scene entry point. It creates the download cache in Awake and, in Start, requests the party list
 * while a loading manga plays. The callback loads the response into TeamListAPIManager and then
 * initializes ScreenManager. Once the manga stops, it hides loading, shows or hides the tutorial,
 * and reports that the scene has loaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace TeamSelect {
	public class TeamSelectMain : MonoBehaviour {
		[SerializeField]
		private GameObject TutorialWinObj;
		void Awake() {
			multi.DLManager.CreateCache();
		}

		void Start() {
			new api.PartyListAPI().Issue(callBack);
			torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.NowLoadingAppear();
			torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.LoadManga.gameObject.SetActive(true);
			StartCoroutine(torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.LoadManga.GetMangaSprite());
		}

		void callBack(string result) {
			Debug.Log("PartyListResult : " + result);
			// The party data is loaded before ScreenManager.Init runs.
			torretroLib.SingletonMonoBehaviour<TeamListAPIManager>.Instance.Init(result);
			torretroLib.SingletonMonoBehaviour<ScreenManager>.Instance.Init();
			StartCoroutine(finishcallBack());
		}
		IEnumerator finishcallBack() {
			yield return StartCoroutine(torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.LoadManga.StopMangaSprite());
			torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.LoadManga.gameObject.SetActive(false);
			torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.NowLoadingHide();
            
			// The tutorial window is shown unless isTutorial equals 5.
			TutorialWinObj.SetActive(torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.isTutorial == 5 ? false : true);

			torretroLib.SingletonMonoBehaviour<multi.SceneLoadManager>.Instance.FinishLoadScene(false);
		}
	}
}
