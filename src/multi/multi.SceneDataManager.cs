/*
 * Holds the game's shared data managers, audio mixer groups and global windows in a singleton that
 * persists across scenes. Awake destroys duplicate objects, keeps the first one across scene loads
 * and runs CheckData, which fills the player and party managers from PlayerPrefs, using defaults
 * for missing keys. The Save methods write single values back and flush them. The loading and
 * download windows are shown and hidden through NowLoadingCtrl.
 */
using System;
using torretroLib;
using DataManager;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace multi
{
	public class SceneDataManager : SingletonMonoBehaviour<SceneDataManager>
	{
		private void Awake()
		{
			// A negative sleep timeout keeps the screen from dimming while the game runs.
			Screen.sleepTimeout = -1;
			// A second instance destroys its whole GameObject and skips setup, so only the first
			// manager's data survives.
			if (this != SingletonMonoBehaviour<SceneDataManager>.Instance)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			Resources.Load("sugai", typeof(Sprite));
			this.CheckData();
		}

		private void Update()
		{
			// On Android, Escape opens the quit window only when it is not already showing, so
			// holding the key does not reopen it every frame.
			if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape) && !this.QuitWindow.gameObject.activeInHierarchy)
			{
				this.QuitWindow.SetWindow_Active();
			}
		}

		private void CheckData()
		{
			bool isDebugBuild = Debug.isDebugBuild;
			this.StageData.InitStageData();
			// Non-debug builds replace the API address and turn off the default logger.
			if (!isDebugBuild)
			{
				this.GameData.APIURL = "https://api.example/index.php/game/";
				Debug.logger.logEnabled = false;
			}
			this.PlayerData.Did = PlayerPrefs.GetString("did", string.Empty);
			this.PlayerData.Uid = PlayerPrefs.GetString("uid", string.Empty);
			this.PlayerData.FirstName = PlayerPrefs.GetString("first", string.Empty);
			this.PlayerData.LastName = PlayerPrefs.GetString("last", string.Empty);
			this.PlayerData.NickName = PlayerPrefs.GetString("nick", string.Empty);
			this.PlayerData.BGMVolume = PlayerPrefs.GetFloat("bgm", 0.3f);
			this.PlayerData.SEVolume = PlayerPrefs.GetFloat("se", 0.4f);
			this.PlayerData.VoiceVolume = PlayerPrefs.GetFloat("voice", 0.5f);
			this.PlayerData.isTutorial = PlayerPrefs.GetInt("istutorial", 0);
			this.PlayerData.isPuzzleReplay = PlayerPrefs.GetInt("ispuzzlereplay", 0);
			this.PlayerData.isUtageLoadEnd = PlayerPrefs.GetInt("isutageloadend", 0);
			this.PartyData.SelectedParty = PlayerPrefs.GetInt("selectedparty", 0);
			this.PartyData.SortKind = PlayerPrefs.GetInt("sortkind", 2);
			// Migrates an old single mappos key to mappos_1, shifting the value down by one (a
			// stored 5 becomes 4), and deletes the old key so this runs once.
			if (PlayerPrefs.HasKey("mappos"))
			{
				int mapPos = PlayerPrefs.GetInt("mappos", 1);
				PlayerPrefs.SetInt("mappos_1", mapPos - 1);
				PlayerPrefs.DeleteKey("mappos");
			}
			this.nowloadWin.gameObject.SetActive(false);
			this.downloadWin.gameObject.SetActive(false);
		}

		public void SaveDID(string did)
		{
			PlayerPrefs.SetString("did", did);
			this.PlayerData.Did = did;
			PlayerPrefs.Save();
		}

		public void SaveUID(string uid)
		{
			Debug.Log("uidSave: " + uid);
			PlayerPrefs.SetString("uid", uid);
			this.PlayerData.Uid = uid;
			PlayerPrefs.Save();
		}

		public void SaveName(string first, string last, string nick)
		{
			PlayerPrefs.SetString("first", first);
			PlayerPrefs.SetString("last", last);
			PlayerPrefs.SetString("nick", nick);
			PlayerPrefs.Save();
		}

		public void SaveMapData(int mapId, int mapPos)
		{
			PlayerPrefs.SetInt("mappos_" + mapId, mapPos);
			PlayerPrefs.Save();
		}

		public void TutorialFinish()
		{
			// Marks the tutorial as done with the value 5 in both PlayerPrefs and PlayerData, then
			// reports an Adjust event.
			PlayerPrefs.SetInt("istutorial", 5);
			this.PlayerData.isTutorial = 5;
			PlayerPrefs.Save();
			Debug.Log("Tutorial is finished !!");
			AdjustManager.trackAdjustEvent(AdjustManager.tutorial, false, 0);
		}

		public void SetAudioMixer()
		{
			Debug.Log("Audio Init");
			SingletonMonoBehaviour<GameAudioManager>.Instance.InitAudioMixer();
		}

		public void NowLoadingAppear()
		{
			// The loading overlay is suppressed while the download overlay is on screen.
			if (!this.downloadWin.gameObject.activeInHierarchy)
			{
				this.nowloadWin.gameObject.SetActive(true);
			}
		}

		public void NowLoadingHide()
		{
			// Hiding goes through StopLoading, so the window fades out and deactivates itself
			// instead of vanishing.
			if (this.nowloadWin.gameObject.activeInHierarchy)
			{
				this.nowloadWin.StopLoading();
			}
		}

		public void DownLoadingAppear()
		{
			this.downloadWin.gameObject.SetActive(true);
		}

		public void DownLoadingHide()
		{
			if (this.downloadWin.gameObject.activeInHierarchy)
			{
				this.downloadWin.StopLoading();
			}
		}

		[Header("データ")]
		public NowLoadingCtrl nowloadWin;

		public NowLoadingCtrl downloadWin;

		public PlayerDataManager PlayerData;

		public StageDataManager StageData;

		public GameDataManager GameData;

		public PartyDataManager PartyData;

		public CardDataManager CardData;

		public NovelDataManager NovelData;

		public LoadManager LoadData;

		public LoadingManga LoadManga;

		public StoryInfosData StoryInfo;

		[Header("オーディオ")]
		public AudioMixer AudioMaster;

		public AudioMixerGroup BGMMix;

		public AudioMixerGroup SEMix;

		public AudioMixerGroup VoiceMix;

		[Header("エラーウインドウ")]
		public GameErrorProcess checkError;

		public ErrorWindow ErrorWindow;

		public ApplicationQuitWin QuitWindow;

		public CheckUpdateWin checkUpadateWin;
	}
}
