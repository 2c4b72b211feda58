/*
 * Moves between scenes behind a fading Curtain image. A load call records the target scene name,
 * fades the master mixer to -80 dB and fades the curtain in. When that fade completes,
 * loadSceneStart fires and clears the unload listeners, then loads the scene. The new scene must
 * then call FinishLoadScene, which frees assets, fades the curtain out, restores the volume and
 * fires and clears the load listeners, so each registered callback runs once.
 */
using System;
using torretroLib;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace multi
{
	public class SceneLoadManager : SingletonMonoBehaviour<SceneLoadManager>
	{
		public SceneState CurScene { get; set; }

		public SceneState PrevScene { get; private set; }

		private void Awake()
		{
			if (this != SingletonMonoBehaviour<SceneLoadManager>.Instance)
			{
				// Unlike SceneDataManager, a duplicate removes only this component, not its
				// GameObject.
				UnityEngine.Object.Destroy(this);
				return;
			}
			this.sceneLoadComplete = new UnityEvent();
			this.sceneUnLoadComplete = new UnityEvent();
			this.Curtain.color = this.fadeOutCol;
			this.Curtain.gameObject.SetActive(false);
		}

		public void StartLoadScene(UnityAction callback)
		{
			// Creating the event on demand lets callbacks be registered even if Awake has not run
			// yet.
			if (this.sceneLoadComplete == null)
			{
				this.sceneLoadComplete = new UnityEvent();
			}
			this.sceneLoadComplete.AddListener(callback);
		}

		public void SceneUnLoadCallBack(UnityAction callback)
		{
			if (this.sceneUnLoadComplete == null)
			{
				this.sceneUnLoadComplete = new UnityEvent();
			}
			this.sceneUnLoadComplete.AddListener(callback);
		}

		public void LoadNextScene(SceneState nextScene)
		{
			GCUpdate.StopGC();
			// None returns after StopGC but before any state changes, so no fade or load starts.
			if (nextScene == SceneState.None)
			{
				return;
			}
			this.Curtain.color = this.fadeOutCol;
			this.Curtain.gameObject.SetActive(true);
			this.PrevScene = this.CurScene;
			// A SceneState not listed here leaves next holding the previous scene name and
			// CurScene unchanged.
			switch (nextScene)
			{
			case SceneState.Home:
				this.CurScene = SceneState.Home;
				this.next = "Home";
				break;
			case SceneState.Load:
				this.CurScene = SceneState.Load;
				this.next = "DownLoad";
				break;
			case SceneState.Game:
				this.CurScene = SceneState.Game;
				this.next = "Puzzle";
				break;
			case SceneState.Gacha:
				this.CurScene = SceneState.Gacha;
				this.next = "Gacha3";
				break;
			case SceneState.Map:
				this.CurScene = SceneState.Map;
				this.next = "Map";
				break;
			case SceneState.PartySelect:
				this.CurScene = SceneState.PartySelect;
				this.next = "PartySelect";
				break;
			case SceneState.ScenarioSelect:
				this.CurScene = SceneState.ScenarioSelect;
				Debug.Log("GoScenarioSelect");
				this.next = "ScenarioSelect";
				break;
			case SceneState.Title:
				this.CurScene = SceneState.Title;
				this.next = "Title";
				break;
			case SceneState.Prologue:
				this.CurScene = SceneState.Prologue;
				this.next = "Prologue";
				break;
			case SceneState.Novel:
				this.CurScene = SceneState.Novel;
				this.next = "Novel";
				break;
			case SceneState.UtageDialogue:
				this.CurScene = SceneState.UtageDialogue;
				this.next = "UtageDialogue";
				break;
			case SceneState.Movie:
				this.CurScene = SceneState.Movie;
				this.next = "Movie";
				break;
			case SceneState.DLSplash:
				this.CurScene = SceneState.DLSplash;
				this.next = "DLSplash";
				break;
			case SceneState.WorldMap:
				this.CurScene = SceneState.WorldMap;
				this.next = "WorldMap";
				break;
			}
			// The selected party is stored when leaving party selection or entering a game,
			// without calling Save here.
			if (this.PrevScene == SceneState.PartySelect || nextScene == SceneState.Game)
			{
				PlayerPrefs.SetInt("selectedparty", SingletonMonoBehaviour<SceneDataManager>.Instance.PartyData.SelectedParty);
			}
			SingletonMonoBehaviour<SceneDataManager>.Instance.AudioMaster.DOSetFloat("Master", -80f, 1f);
			this.Curtain.DOFade(1f, this.fadeTime).OnComplete(new TweenCallback(this.loadSceneStart));
		}

		public void FinishLoadScene(bool curatainActive = false)
		{
			// Unloading unused assets, then collecting twice around WaitForPendingFinalizers, also
			// reclaims objects released by finalizers before the curtain lifts.
			Resources.UnloadUnusedAssets();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			GC.Collect();
			// If no curtain is showing, completion runs at once without a fade.
			if (this.Curtain.gameObject.activeInHierarchy)
			{
				this.Curtain.DOFade(0f, this.fadeTime).OnComplete(delegate()
				{
					this.loadSceneComplete(curatainActive);
				});
				return;
			}
			this.loadSceneComplete(curatainActive);
		}

		private void loadSceneStart()
		{
			// Unload listeners run while the old scene is still loaded, then are cleared so they
			// fire only for this transition.
			this.sceneUnLoadComplete.Invoke();
			this.sceneUnLoadComplete.RemoveAllListeners();
			SceneManager.LoadScene(this.next);
		}

		private void loadSceneComplete(bool curtainActive = false)
		{
			// Restores the master volume to 0 dB at once, undoing the -80 dB fade set when the
			// load started.
			SingletonMonoBehaviour<SceneDataManager>.Instance.AudioMaster.SetFloat("Master", 0f);
			SingletonMonoBehaviour<SceneDataManager>.Instance.SetAudioMixer();
			this.Curtain.gameObject.SetActive(curtainActive);
			this.sceneLoadComplete.Invoke();
			this.sceneLoadComplete.RemoveAllListeners();
		}

		public void SetTransision(bool active)
		{
			this.Curtain.gameObject.SetActive(active);
		}

		public void LoadTutorial()
		{
			this.Curtain.color = this.fadeOutCol;
			this.Curtain.gameObject.SetActive(true);
			// tutorialProgress picks the scene for each step. For example, 5 loads Movie while
			// CurScene becomes Game, and steps 1, 4 and 6 load PrologueDialogue with CurScene set
			// to None. A value outside 0 to 8 keeps the previous next and CurScene, and PrevScene
			// is not updated here.
			switch (this.tutorialProgress)
			{
			case 0:
				this.CurScene = SceneState.Prologue;
				this.next = "Prologue";
				break;
			case 1:
				this.CurScene = SceneState.None;
				this.next = "PrologueDialogue";
				break;
			case 2:
				this.CurScene = SceneState.Title;
				this.next = "Title";
				break;
			case 3:
				this.CurScene = SceneState.Load;
				this.next = "Download";
				break;
			case 4:
				this.CurScene = SceneState.None;
				this.next = "PrologueDialogue";
				break;
			case 5:
				this.CurScene = SceneState.Game;
				this.next = "Movie";
				break;
			case 6:
				this.CurScene = SceneState.None;
				this.next = "PrologueDialogue";
				break;
			case 7:
				this.CurScene = SceneState.Game;
				this.next = "Puzzle";
				break;
			case 8:
				this.CurScene = SceneState.Home;
				this.next = "Home";
				break;
			}
			SingletonMonoBehaviour<SceneDataManager>.Instance.AudioMaster.DOSetFloat("Master", -80f, 1f);
			this.Curtain.DOFade(1f, this.fadeTime).OnComplete(new TweenCallback(this.loadSceneStart));
		}

		public void LoadNextSceneSpecial()
		{
			this.Curtain.color = this.fadeOutCol;
			this.Curtain.gameObject.SetActive(true);
			SceneState prevScene = this.PrevScene;
			// Returns to Map when the previous scene was Map, otherwise to Home, and then records
			// PartySelect as the previous scene.
			if (prevScene != SceneState.Map)
			{
				this.next = "Home";
				this.CurScene = SceneState.Home;
			}
			else
			{
				this.next = "Map";
				this.CurScene = SceneState.Map;
			}
			this.PrevScene = SceneState.PartySelect;
			SingletonMonoBehaviour<SceneDataManager>.Instance.AudioMaster.DOSetFloat("Master", -80f, 1f);
			this.Curtain.DOFade(1f, this.fadeTime).OnComplete(new TweenCallback(this.loadSceneStart));
		}

		public Image Curtain;

		public float fadeTime;

		private string next;

		private UnityEvent sceneLoadComplete;

		private UnityEvent sceneUnLoadComplete;

		private Color fadeOutCol = new Color(1f, 1f, 1f, 0f);

		private Color fadeInCol = new Color(1f, 1f, 1f, 1f);

		public int tutorialProgress;
	}
}
