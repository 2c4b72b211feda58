/*
 * Drives the home screen. Start posts the home API, and a reply that passes the error check
 * refreshes the player data and feeds the events, notices and full reply to the banner, event
 * info, notice and gacha windows. It then requests the party list and applies the tutorial step.
 * After that it checks for an interrupted puzzle save and shows the home character's Live2D and
 * the birthday window, and only then sets the static isFinish flag that Awake cleared. Update
 * copies the name and currency counts into the header texts every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using multi;

/// <summary>
/// ホーム画面のマネージャ：プレイヤー情報(homeAPI)を受け取り、バナー・お知らせ・プレゼント・
/// 中断パズルの各ウィンドウを初期化する
/// </summary>
public class HomeSceneManager : MonoBehaviour
{
	/// <summary>
	/// Static handle to the live instance, overwritten by each Awake and never cleared in this
	/// class.
	/// </summary>
	public static HomeSceneManager manager;

	/// <summary>
	/// ホーム画面の準備ができたか(Live2Dのホームモーションはこれを待つ)
	/// </summary>
	public static bool isFinish;

	[Header("ウィンドウ")]
	public HomeEventBanner eventBanner;
	public HomeEventInfoManager eventInfo;
	public InfoWindow infowin;
	public PresentWindow presentWin;
	public HomePuzzleRestartWin restartWin;
	public GachaSelectWindow gachaWindow;
	public HomeBirthWidnow birthWin;

	[Header("チュートリアル")]
	public GameObject partyTutorial;	// パーティ編集への誘導(ガチャのチュートリアルの後)

	[Header("表示")]
	public Text NickName;
	public Text Crystal;
	public Text Evi;
	public Text Heart;

	/// <summary>
	/// 中断したパズルのセーブデータがあるか
	/// </summary>
	[System.NonSerialized]
	public bool isPuzzleDataExist;

	private PlayerDataManager playerData;

	void Awake()
	{
		manager = this;
		// Reset here because a static flag keeps its value from the previous visit to this scene.
		isFinish = false;
	}

	void Start()
	{
		playerData = SceneDataManager.Instance.PlayerData;
		SceneLoadManager.Instance.FinishLoadScene(false);
		StartCoroutine(NetworkManager.Post(homeFinish, HomeUtil.HomeAPIForm, "homeAPI", 0));
	}

	void Update()
	{
		if (playerData == null)
		{
			return;
		}
		// The header is rewritten every frame, so changes made elsewhere to playerData show up
		// without any refresh call.
		NickName.text = playerData.NickName;
		Crystal.text = playerData.CurCrystal.ToString();
		Evi.text = playerData.CurEvi.ToString();
		Heart.text = playerData.CurHeart.ToString();
	}

	void homeFinish(JSONNode data)
	{
		// On a failed check nothing below runs, so isFinish stays false and none of the windows
		// are initialised.
		if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, "homeAPI"))
		{
			return;
		}
		playerData.Init(data["player"]);

		eventBanner.Init(data["events"]);
		eventInfo.InitEventInfo(data["events"]);
		infowin.Init(data["notice"]);
		gachaWindow.GachaSelectWindowInit(data);
		// The party list request runs alongside the rest of this method, so partyLoadFinish may
		// arrive after isFinish is already true.
		StartCoroutine(NetworkManager.Post(partyLoadFinish, MapUtil.PartyListAPIForm, MapUtil.PARTY_API, 0));
		tutorialHandOn();

		presentWin.uid = playerData.Uid;
		presentWin.SetNoticeNum_Begin();

		// 中断したパズルがあれば再開を確認する
		TorretroSaveDataSchema.instance.LoadData();
		// The save is loaded first so that CheckFile can decide whether to offer the restart
		// window.
		isPuzzleDataExist = TorretroSaveDataSchema.instance.CheckFile();
		if (isPuzzleDataExist)
		{
			restartWin.SetWindow_Active();
		}

		// ホームキャラクターのLive2Dを表示する
		playerData.homeChara = (string)data["player"]["homeCharacterName"];
		Live2dController.Instance.SetLive2d(playerData.homeChara, Live2dState.Home, true);
		UnityAnalytics.HomeCharacterEvent(playerData.homeChara);

		// 今日が誕生日のキャラクターの誕生日ウィンドウ(-1はなし)
		birthWin.Set_WindowActive(data["birthCharacterId"].AsInt);

		// Set last, so anything waiting on isFinish finds every window above already initialised.
		isFinish = true;
	}

	/// <summary>
	/// パーティーとカードの情報(中断したパズルの再開で使う)
	/// </summary>
	void partyLoadFinish(JSONNode data)
	{
		if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Home, string.Empty, MapUtil.PARTY_API))
		{
			return;
		}
		// PartyData replaces its whole array from this reply, so earlier parties are dropped.
		SceneDataManager.Instance.PartyData.Init(data["party"]);
		SceneDataManager.Instance.CardData.Init(data["cardList"]);
	}

	/// <summary>
	/// チュートリアルの続き:ガチャ(istutorial 3になる)、パーティ編集(4になる)、そのあと完了(5)
	/// </summary>
	void tutorialHandOn()
	{
		// Any value below 3, negatives included, shows the gacha guide objects; values of 5 and
		// above match no branch and show nothing.
		if (playerData.isTutorial < 3)
		{
			// ガチャウィンドウを開くと消える誘導
			foreach (GameObject obj in gachaWindow.HomeTutorialObjects)
			{
				obj.SetActive(true);
			}
		}
		else if (playerData.isTutorial == 3)
		{
			partyTutorial.SetActive(true);
		}
		else if (playerData.isTutorial == 4)
		{
			SceneDataManager.Instance.TutorialFinish();
		}
	}

	/// <summary>
	/// 誕生日ウィンドウのタップで閉じる
	/// </summary>
	public void birth_touch()
	{
		birthWin.Set_WindowInActive();
	}

	/// <summary>
	/// サブストーリーへ(ストーリーのデータが未ダウンロードなら先にUtageDialogueへ)
	/// </summary>
	public void _GoScenarioSelectScene()
	{
		// Only 0 counts as not downloaded; any other value goes straight to scenario select.
		if (playerData.isUtageLoadEnd == 0)
		{
			SceneLoadManager.Instance.LoadNextScene(SceneState.UtageDialogue);
			return;
		}
		SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);
	}

	public void _GoWorldMapScene()
	{
		SceneLoadManager.Instance.LoadNextScene(SceneState.WorldMap);
	}

	public void _GoPartySelectScene()
	{
		SceneLoadManager.Instance.LoadNextScene(SceneState.PartySelect);
	}
}
