/*
 * Runs the end-of-stage result sequence for a cleared puzzle stage. SetExp records the party's
 * card uuids and pre-clear bond experience. PreClearProcess fades the game BGM, plays the clear
 * cut-in and starts loading party icons and the result music. GoGameClearProcess posts the score
 * and party to the result API, and its callback fills the star, drop, experience and story fields
 * before starting executeClear. executeClear plays the result window, waits for a tap or tutorial,
 * plays the bond window, shows the event bonus and guerrilla windows, then enables the OK and
 * Retry buttons, which lead to RetryConfirm or GoMapScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using torretroLib;
using multi;

/// <summary>
/// Most per-member arrays have four slots indexed by party position, and every method that touches
/// them uses the same slot order as _party.
/// </summary>
public class GameClearProcess : MonoBehaviour {
	/// <summary>
	/// Assigned in SetExp, then re-initialised from the API's cardList before drop cards and story
	/// levels are looked up.
	/// </summary>
	DataManager.CardDataManager cardData;
	public PuzzleTutorial puzzleTutorialwin;
	public AudioSource resultBGM;
	public Animator CanvasAnim;
	public GameObject Screen;
	public GameObject ResultPanel;
	public GameObject StageCutin;
	public GameObject ResultWindow;
	public GameObject KizunaWindow;
	/// <summary>
	/// Confirmation window opened by Retry and closed by RetryCancel.
	/// </summary>
	public WindowAnimation RetryWindow;
	/// <summary>
	/// Filled in Retry with the stage's ConstHeart, the heart cost of playing again.
	/// </summary>
	public Text heartNum;
	public KizunaStoryOpenWin KizunaStoryWin;

	[Header ("Button")]
	public ButtonAnimation OKButton;
	public ButtonAnimation RetryButton;
	
	[Header ("演出")]
	public DropCardProcess DropPanel;

	[Header ("リザルトウインドウ")]
	public Text TotalScore;
	public Image ScoreGauge;
	/// <summary>
	/// Three stars matching StageManager.StarScore[0..2]; Start scales them to zero so each pops in
	/// when the score gauge passes its threshold.
	/// </summary>
	public GameObject[] Stars;
	/// <summary>
	/// Template cloned once per dropped card in setResultWindow; its parent becomes the container
	/// for the clones.
	/// </summary>
	public GameObject Reward;
	public GameObject HighScore;
	public GameObject PerfectObj;
	public Sprite CrystalGetSprite;
	/// <summary>
	/// Swapped in during the gauge animation for stars not held before this play.
	/// </summary>
	public Sprite CrystalNewGetSprite;
	/// <summary>
	/// One image per star slot; setCrystalGetImgs marks the slots already held.
	/// </summary>
	public Image[] CrystalGetImg;
	public Image TapToNextImg;

	[Header ("キズナウインドウ")]
	public GameObject[] Icons;
	Text[] KizunaLevel;
	public Text EviNum;
	public Text EviPlusNum;
	public Image EventPointIcon;
	public Image SkillBonusIcon;
	public Text[] BonusEvis;
	public GameObject HeartIcon;
	[System.NonSerialized]
	public int[] nowLevel = new int[4];

	int playerEviNum;
	/// <summary>
	/// Card uuids by slot, written by SetExp and sent to both APIs; setKizunaWindow matches server
	/// entries against it by index.
	/// </summary>
	int[] _party = new int[4];
	/// <summary>
	/// Cached waits reused by the coroutines instead of allocating a new one per yield.
	/// </summary>
	WaitForSeconds milTwoWait = new WaitForSeconds (0.2f);	
	WaitForSeconds halfWait = new WaitForSeconds (0.5f);
	WaitForSeconds twoWait = new WaitForSeconds (2f);
	Transform rewardParent;
	/// <summary>
	/// Parallel to cards: rewards[j] receives the sprite named by cards[j] in setSprite.
	/// </summary>
	List<GameObject> rewards = new List<GameObject>();
	List<string> cards = new List<string>();
	/// <summary>
	/// Puzzle score copied in setResultWindow; the target value for the score gauge.
	/// </summary>
	float score;
	/// <summary>
	/// Set to 1 when the API reports a new high score.
	/// </summary>
	int isHighScore;
	int isPerfect;
	/// <summary>
	/// Stars held before this play (API "star"); nowStar is the count after it.
	/// </summary>
	int preStar;
	int nowStar;
	int getCrystalNum;


	/// <summary>
	/// From the API's level_before; compared with nextLevel to detect unlocked stories.
	/// </summary>
	int[] preLevel = new int[4];
	int[] nowExp = new int[4];
	int[] nowExpnext = new int[4];
	int[] nowExpstart = new int[4];
	/// <summary>
	/// Experience gained this play, per slot, from the API.
	/// </summary>
	int[] getExp = new int[4];

	int skill_bonus;
	/// <summary>
	/// True for a member whose card's EventSkill_ID equals the stored event_id.
	/// </summary>
	bool[] partyEventSkillFlag = new bool[4];

	/// <summary>
	/// Child parts of each Icons entry, looked up by name in setKizunaWindow.
	/// </summary>
	Text[] iconLevel = new Text[4];
	Image[] expGauge = new Image[4];
	GameObject[] levelUpImg = new GameObject[4];
	GameObject[] ParticleObj = new GameObject[4];
	GameObject[] SkillParticleObj = new GameObject[4];
	/// <summary>
	/// Allocated in PreClearProcess and filled asynchronously by setcardIconl; a slot stays null
	/// until its load succeeds.
	/// </summary>
	Sprite[] partyIcon = null;
	/// <summary>
	/// Level values after this play, from each party entry's levelUp node.
	/// </summary>
	int[] nextExpnext = new int[4];
	int[] nextExpstart = new int[4];
	int[] nextLevel = new int[4];
	int[] nextExp = new int[4];


	/// <summary>
	/// Parallel lists: story title, party slot and character id at the same index, read together by
	/// showKizunaStoryWin.
	/// </summary>
	List<string> kizunaStoryList = new List<string>();
	List<int> kizunaStoryidx = new List<int>();
	List<int> kizunaStoryCharaIDList = new List<int>();

	/// <summary>
	/// Set by the slide-in tween's completion callback; resultWindowAnim polls it.
	/// </summary>
	bool finishResultWin;
	/// <summary>
	/// Sum of "count" over type-1 drop entries.
	/// </summary>
	int allDropEviNum;
	int getEventPointNum;
	bool isTutorial;
	bool isAchieve;		//開放したイベントボーナスがあるかどうか
	bool isGuerillaStage;		//ゲリラステージであったかどうか
	bool isGuerillaAppear;		//ゲリラステージをこの後出すかどうか
	/// <summary>
	/// String form of the result request, passed to the API error check as context.
	/// </summary>
	string Dform;
	SimpleJSON.JSONNode achieveData;
	SimpleJSON.JSONNode guerillaData;
	/// <summary>
	/// Guards RetryConfirm and GoMapScene against repeated taps; reset only when the retry API
	/// check fails.
	/// </summary>
	bool isTapped = false;
	//========================================================================
	void Start(){
		// Flags and buttons are reset before the result UI is hidden.
		CheckAssets ();
		// With no Reward template assigned, rewardParent stays null.
		if (Reward) {
			rewardParent = Reward.transform.parent;
		}

		ResultPanel.SetActive (false);
		ResultWindow.SetActive (false);
		KizunaWindow.SetActive (false);
		// Only the first three stars are collapsed, matching the three score thresholds.
		for (int i = 0; i < 3; i++) {
			Stars [i].transform.localScale = new Vector3(0, 0, 1);
		}
	}

	/// <summary>
	/// Puts the component into its pre-result state: animator off, badges and drop panel hidden, OK
	/// and Retry disabled.
	/// </summary>
	void CheckAssets(){
		CanvasAnim.enabled = false;
		HighScore.SetActive (false);
		PerfectObj.SetActive (false);
		DropPanel.gameObject.SetActive (false);
		OKButton.enabled = false;
		RetryButton.enabled = false;
		isAchieve = false;
		isGuerillaAppear = false;
		isGuerillaStage = false;
		// Any isTutorial value other than 5 counts as tutorial, which also hides the retry button.
		isTutorial = (SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isTutorial == 5 ? false : true);
		if (isTutorial) {
			RetryButton.gameObject.SetActive (false);
		}
	}
	public void debug_clear(){
		// Forces a score of 100000 and runs both clear steps back to back, so the request is sent
		// as soon as the cut-in starts.
		GameScene.Manager.GameManager.action.PuzzleScore = 100000;
		PreClearProcess();
		GoGameClearProcess();
	}

	/// <summary>
	/// Copies each member's uuid, experience, level bounds and level from the card table into the
	/// slot arrays. On a null party it returns after cardData is set, leaving _party unchanged. The
	/// member count must not exceed four.
	/// </summary>
	public void SetExp(PartyInfo party){
		cardData = SingletonMonoBehaviour<SceneDataManager>.Instance.CardData;

		if (party == null) {return;}


		for (int i = 0; i < party.member.Length; i++) {
			DataManager.Card card = cardData.GetCard (party.member [i].uuid);
			_party [i] = party.member[i].uuid;			
			nowExp [i] = card.Exp;			
			nowExpnext [i] = card.ExpNext;			
			nowExpstart [i] = card.ExpStart;			
			nowLevel [i] = card.Level;
			
		}
	}

	public void PreClearProcess(){
	// The game BGM fades while the result clip loads in the background; resultWindowAnim plays it
	// later.
	fadeOutBGMObj();
	StartCoroutine (setResultBGM ());

		CanvasAnim.enabled = true;
		StageCutin.SetActive (true);
		CanvasAnim.SetTrigger ("preclear");

		partyIcon = new Sprite[4];

		// Reads -1 when no event is stored.
		int eventID = PlayerPrefs.GetInt ("event_id", -1);

		// Icon loads run in parallel; executeClear copies partyIcon into Icons only after the
		// result window animation, so a load still pending then leaves a null sprite.
		for (int i = 0; i < _party.Length; i++) {
			string name = cardData.GetCard (_party [i]).SystemName + "_icons";
			StartCoroutine (setcardIconl (name, i));
			partyEventSkillFlag [i] = (eventID == cardData.GetCard (_party [i]).EventSkill_ID);
		}
	}

	/// <summary>
	/// Sends uid plus a JSON params string (party, map, stage, score, evi) to puzzleResultAPI; the
	/// reply is handled in setClearDataFromAPI.
	/// </summary>
	public void GoGameClearProcess(){
		StageCutin.SetActive (false);


		if (_party.Length == 0) {
			Debug.LogError ("GameClearProcess: Fail loading Party");
			return;
		}
		int[] party = _party;
		WWWForm data = new WWWForm ();
		Hashtable param = new Hashtable () {
			{ "party", party },
			{ "mapId", SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.MapId },
			{ "stageId", SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.stageID },
			{ "score", GameScene.Manager.GameManager.action.PuzzleScore },
			{ "evi", GameScene.Manager.GameManager.action.EviCount }
		};

		data.AddField ("uid",GameScene.Manager.GameManager.action.player.Uid);
		data.AddField ("params", JsonMapper.ToJson (param));
		StartCoroutine (
			NetworkManager.Post (
				delegate(SimpleJSON.JSONNode Data) {
					setClearDataFromAPI (Data);
				},
				data,
				"puzzleResultAPI",
				0
			)
		);

		// Captured after the post is started, for use as error context when the reply arrives.
		Dform = data.ToString();
	}

	/// <summary>
	/// Turns the result API reply into field values and UI state, then starts executeClear. When
	/// the error check fails, nothing is shown and the result panel stays hidden.
	/// </summary>
	void setClearDataFromAPI(SimpleJSON.JSONNode data){

		if(!SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.APIErrorCheck(data, SceneState.Game, Dform, string.Empty)){
			return;
		}

		// The stored save data is deleted once the result is accepted.
		TorretroSaveDataSchema.instance.DeleteData();

		// Tracking events fire only on the first clear of stages 50, 100 and 150.
		if (SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.isClear == 0) {
			if (SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.stageID == 50) {
				AdjustManager.trackAdjustEvent (AdjustManager.stage50, false);
			} else if (SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.stageID == 100) {
				AdjustManager.trackAdjustEvent (AdjustManager.stage100, false);
			} else if (SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.stageID == 150) {
				AdjustManager.trackAdjustEvent (AdjustManager.stage150, false);
			}
		}

		var result = data["result"];   
		getCrystalNum = result["get_crystal"].AsInt;        
		preStar = (result["star"].AsInt != 0 ? result["star"].AsInt : 0);
		nowStar = result["starNow"].AsInt;
		// Must run before resultWindowAnim so slots already held show the normal sprite.
		setCrystalGetImgs ();

		// Re-initialised before the windows are set up, since drop card names and story levels are
		// looked up from it.
		cardData.Init(data["cardList"]);
		SimpleJSON.JSONNode party = result["party"];  
		SimpleJSON.JSONNode dropData = result["dropItem"];    
		setResultWindow (dropData);
		setKizunaWindow (party, dropData);

		playerEviNum = data["player"]["evi"].AsInt;
		isHighScore = result["isHiScore"].AsInt;
		// Perfect means exactly three stars after this play.
		isPerfect = (nowStar == 3 ? 1 : 0);
		// The heart icon shows only when cure_heart exists and is positive.
		HeartIcon.SetActive((result["cure_heart"] != null) && result["cure_heart"].AsInt > 0 ? true : false);
		getEventPointNum = data["result"]["getEventPoint"].AsInt;
		skill_bonus = data["result"]["skill_bonus"].AsInt;

		// The icon bundle and achieve list are read only if either bonus is positive; otherwise
		// isAchieve keeps its false value from CheckAssets.
		if (getEventPointNum > 0 || skill_bonus > 0) {
			StartCoroutine (setIconSprite());
			if (getEventPointNum > 0) {
				// Each icon must have a child named pointNum holding its Text.
				Text Eventpoint = EventPointIcon.transform.FindChild ("pointNum").GetComponent<Text> ();
				if (Eventpoint) {
					Eventpoint.text = getEventPointNum.ToString ();
				}
			}
			if (skill_bonus > 0) {
				Text skillBonus = SkillBonusIcon.transform.FindChild ("pointNum").GetComponent<Text> ();
				if (skillBonus) {
					skillBonus.text = skill_bonus.ToString ();
				}
			}
			Debug.Log(data ["result"] ["achieveList"]);
			achieveData =	 data ["result"] ["achieveList"];
			isAchieve = (achieveData != null && achieveData.Count>0);
		}

		guerillaData = data ["result"] ["guerrilla_prob"];
		// The guerrilla window appears when guerrilla_prob has entries; executeClear passes only
		// the first.
		isGuerillaAppear = (guerillaData != null && data ["result"] ["guerrilla_prob"].Count>0);

		Debug.Log ("ゲリラデータ：" + isGuerillaAppear);
		isGuerillaStage = (data ["result"] ["is_guerrilla"].AsInt==1);
		if (isGuerillaStage) {
			RetryButton.gameObject.SetActive (false);
		}
		// Player totals are replaced with the server's values.
		SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.CurCrystal = data["player"]["crystal"].AsInt;
		SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.CurEvi = data["player"]["evi"].AsInt;
		SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.CurEventPoint = data["player"]["eventPoint"].AsInt;
		SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.CurHeart = data["player"]["heart"].AsInt;

		Debug.Log("GameClearProcess: execute");

		// The object is activated first because Unity cannot start a coroutine on an inactive
		// GameObject.
		gameObject.SetActive(true);
		StartCoroutine (executeClear ());

		UnityAnalytics.StageClearEvent(SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.stageID.ToString(),GameScene.Manager.GameManager.action.PuzzleScore,GameScene.Manager.GameManager.action.EviCount,GameScene.Manager.GameManager.action.RestOfTurn);
	}

	/// <summary>
	/// Steps run strictly in order, each waiting on the previous coroutine or window.
	/// </summary>
	IEnumerator executeClear(){
		//　初めに表示されているアニメーションを逆再生して初めに戻す
		CanvasAnim.SetTrigger ("clear");

		yield return halfWait;
		StageCutin.SetActive (false);

		//　リザルトウインドウのアニメーション
		yield return StartCoroutine (resultWindowAnim ());
		// Copies whatever icons have loaded by now into the bond window's icons.
		for (int i = 0; i < _party.Length; i++) {
			Icons [i].GetComponent<Image> ().sprite = partyIcon [i];
		}

		yield return halfWait;
		if (isTutorial) {
			yield return StartCoroutine(ResultTutorialProcess(1));
		} else {
			// Outside the tutorial, polls each frame until the primary mouse button or a touch is
			// held.
			while(!Input.GetMouseButton(0)){yield return null;}
		}

		ResultWindow.SetActive (false);

		//　キズナウインドウのアニメーション
		yield return StartCoroutine (kizunaWindowAnim ());
	
		if (isTutorial) {
			yield return twoWait;
			yield return StartCoroutine(ResultTutorialProcess(2));
		}


		// The achieve window is parented under the ResultPanel child, drawn on top and polled
		// until it sets isClose.
		if(isAchieve){
			GameObject eventBonusGetObj = Instantiate (Resources.Load ("Prefabs/EventBonusParent")) as GameObject;
			if (eventBonusGetObj != null) {
				eventBonusGetObj.transform.SetParent (transform.FindChild("ResultPanel"),false);
				eventBonusGetObj.transform.SetAsLastSibling ();
				eventBonusGetObj.GetComponent<EventBonusGetWin> ().SetWindow_Active(achieveData);
				while(!eventBonusGetObj.GetComponent<EventBonusGetWin>().isClose){yield return null;}
			}
		}

		if(isGuerillaAppear){
			GameObject guerillaObj = Instantiate (Resources.Load ("Prefabs/GuerillaStageParent")) as GameObject;
			if (guerillaObj != null) {
				guerillaObj.transform.SetParent (transform.FindChild("ResultPanel"),false);
				guerillaObj.transform.SetAsLastSibling ();
				guerillaObj.GetComponent<GuerrillaStageWindow> ().SetWindow_Active(guerillaData[0]);
				while(!guerillaObj.GetComponent<GuerrillaStageWindow>().isClose){yield return null;}
			}
		}

		// Buttons stay disabled for the whole sequence, so OK and Retry only respond after every
		// window has closed.
		OKButton.enabled = true;
		RetryButton.enabled = true;
	}

	/// <summary>
	/// Slides the window in from x=900 to 0 over one second with OutCirc easing, waits for it, then
	/// plays drops, rewards, the score gauge and the badges.
	/// </summary>
	IEnumerator resultWindowAnim(){
		//　リザルト用のパネルとウインドウを出現
		ResultPanel.SetActive(true);
		ResultWindow.GetComponent<RectTransform>().anchoredPosition = new Vector2(900,0);
		ResultWindow.SetActive(true);

		//　スコアは最初は0
		TotalScore.text = 0.ToString();
		Ease ease = Ease.OutCirc;
		ResultWindow.GetComponent<RectTransform>().DOAnchorPosX(0, 1, false).SetEase(ease).OnComplete(finishResultWinMove);
		while(!finishResultWin){yield return null;}

		//　ドロップカードの演出
		Debug.Log (cards.Count);
		// The drop card performance runs only when at least one card dropped.
		if (cards.Count > 0) {
			yield return StartCoroutine (DropPanel.SetUpDropProcess (cards));
		}

		//　報酬アニメーション
		resultBGM.Play ();
		torretroLib.SingletonMonoBehaviour<Live2dController>.Instance.MotionChange ("result");
		yield return halfWait;
		rewardAnim ();

		CanvasAnim.enabled = false;
		Screen.SetActive (false);
		// The gauge fills over two seconds.
		float gaugeTime = 2.00f;
		float _time = 0;
		//　星とスコアのアニメーション
		float gaugeScore = 0;
		int n = 0;

		//　スコアゲージのメモリが溜まっていっているところ
		while (gaugeScore < score) {
			gaugeScore = Mathf.Lerp (0, score, _time/gaugeTime);
			// Fill is relative to the third threshold: StarScore[2] 10000 with gaugeScore 5000
			// gives 0.5.
			ScoreGauge.fillAmount = gaugeScore / GameScene.Manager.StageManager.StarScore [2];
			int _crysIdx = preStar-1;
			// n moves from 0 to 2 and stops there, so each star appears once, at most one per
			// frame.
			if (gaugeScore > GameScene.Manager.StageManager.StarScore [n] && !Stars[n].activeInHierarchy) { 
				Stars [n].SetActive (true);
				Stars[n].transform.DOScale(new Vector3(1,1,1), 0.5f).SetEase(Ease.InOutElastic);
				// With preStar 1, _crysIdx is 0, so stars 1 and 2 get the new-crystal sprite.
				if (n > _crysIdx) {					
					CrystalGetImg [n].sprite = CrystalNewGetSprite;
				}
				if (n == 2) {
					GameScene.Manager.AudioManager.PlaySoundEffect(GameScene.Manager.AudioManager.GameSe.star3);
				}else if(n == 1){
					GameScene.Manager.AudioManager.PlaySoundEffect(GameScene.Manager.AudioManager.GameSe.star2);
				}else {
					GameScene.Manager.AudioManager.PlaySoundEffect(GameScene.Manager.AudioManager.GameSe.star1);
				}
				if (n < 2) { n++; }
			}
			// The gauge sound plays every frame while it rises.
			GameScene.Manager.AudioManager.PlaySoundEffect(GameScene.Manager.AudioManager.GameSe.gageUp);
			TotalScore.text = ((int)gaugeScore).ToString ();
			_time += Time.deltaTime;
			yield return null;
		}

		// ゲージを溜め終わった状態の数字を表示
		ScoreGauge.fillAmount = score / GameScene.Manager.StageManager.StarScore [2];
		TotalScore.text = ((int)score).ToString ();

		//　Perfectが出るかどうか
		if (isPerfect == 1) {
			yield return halfWait;
			PerfectObj.SetActive (true);
		}

		//　ハイスコアが出るかどうか
		if (isHighScore == 1) {
			yield return halfWait;
			HighScore.SetActive (true);
			GameScene.Manager.AudioManager.PlaySoundEffect(GameScene.Manager.AudioManager.GameSe.highscore);
		}
		yield return milTwoWait;
		//　「タップしてください」の表示
		TapToNextAnim ();
	}

	void finishResultWinMove () {
		finishResultWin = true;
	}

	/// <summary>
	/// Plays the drop sound once, scales each reward clone from zero to full over one second and
	/// plays the particle system on its first child; nothing happens without rewards.
	/// </summary>
	void rewardAnim(){
		
		if (rewards.Count < 1) {
			return;
		}
		GameScene.Manager.AudioManager.PlaySoundEffect(GameScene.Manager.AudioManager.GameSe.card_drop_se2);
		for (int i = 0; i < rewards.Count; i++) {
			rewards[i].transform.DOScale (new Vector3 (1f, 1f, 1f), 1f).SetEase (Ease.InOutElastic);
			rewards[i].transform.GetChild (0).GetComponent<ParticleSystem> ().Play ();
		}
	}

	void TapToNextAnim(){
		// Starts at 30% alpha and pulses to full and back forever.
		TapToNextImg.color = new Color (1, 1, 1, 0.3f);
		TapToNextImg.gameObject.SetActive (true);
		TapToNextImg.DOFade (1, 1).SetLoops(-1, LoopType.Yoyo);
	}

	/// <summary>
	/// Shows the pre-clear levels and evi totals, animates the four gauges concurrently, then the
	/// event skill effects, the skill bonus pop-in and any unlocked stories one after another.
	/// </summary>
	IEnumerator kizunaWindowAnim(){
		if (iconLevel != null) {
			for (int i = 0; i < 4; i++) {
				iconLevel [i].text = nowLevel [i].ToString ();
			}
		}

		EviNum.text = playerEviNum.ToString ();
		// The plus figure is play evi plus dropped evi: EviCount 30 and drops 20 give "+50".
		EviPlusNum.text = "+" + (GameScene.Manager.GameManager.action.EviCount+allDropEviNum).ToString ();
		int _allevi = allDropEviNum - GameScene.Manager.GameManager.action.EviCount;
		BonusEvis [0].text = GameScene.Manager.GameManager.action.EviCount.ToString ();
		BonusEvis [1].text = allDropEviNum.ToString ();

		KizunaWindow.SetActive (true);

		// Gauge coroutines are not awaited; they run alongside the rest of this coroutine.
		for (int i = 0; i < 4; i++) {
			StartCoroutine (kizunaGauge (i));
		}

		// Event skill particles and the skill bonus appear only while an event id is stored.
		if (PlayerPrefs.GetInt ("event_id", -1) != -1) {
			bool isEventSkillExist = false;
			for (int i = 0; i < 4; i++) {
				if (partyEventSkillFlag [i]) {
					isEventSkillExist = true;
					break;
				}
			}
			if (isEventSkillExist) {
				yield return twoWait;
				for (int i = 0; i < 4; i++) {
					if (partyEventSkillFlag [i]) {
						SkillParticleObj [i].SetActive (true);
					}
				}
				GameScene.Manager.AudioManager.PlaySoundEffect(GameScene.Manager.AudioManager.GameSe.event_skill_se1);

			}
			if (skill_bonus > 0) {
				SkillBonusIcon.transform.localScale = new Vector3 (0, 0, 1);
				SkillBonusIcon.gameObject.SetActive (true);
				// Pops in after a 0.5 s delay over 0.75 s, with its sound on play; the three half
				// waits then hold 1.5 s.
				SkillBonusIcon.transform.DOScale (new Vector3 (1, 1, 1), 0.75f).SetEase (Ease.OutElastic).SetDelay (0.5f).OnPlay (() => {
					GameScene.Manager.AudioManager.PlaySoundEffect (GameScene.Manager.AudioManager.GameSe.event_skill_se2);
				});
				yield return halfWait;
				yield return halfWait;
				yield return halfWait;
			}
		}
		// Each story window is shown and awaited until closed; the window is deactivated after the
		// last.
		if (kizunaStoryList.Count > 0) {
			yield return twoWait;
			for (int i = 0; i < kizunaStoryList.Count; i++) {
				yield return new WaitForSeconds (0.55f);
				yield return StartCoroutine (showKizunaStoryWin (i));
			}
			KizunaStoryWin.SetWindow_InActive ();
		}
	}

	/// <summary>
	/// Animates one member's bond gauge: first through each level gained, wrapping the bar and
	/// bumping the level, then from the new level's start up to the final experience.
	/// </summary>
	IEnumerator kizunaGauge(int id){
		int _nowlevel = nowLevel[id];
		int _nextlevel = nextLevel[id];
		float max = nowExpnext [id] - nowExpstart [id];
		float now = nowExp [id] - nowExpstart [id];
		float levelup = 0;

		//nowExpnext と nowExp が同じならもうマックスレベルなので動かない
		if (nowExpnext [id] == nowExp [id]) {
			expGauge [id].fillAmount = 1;
			iconLevel [id].text = _nowlevel.ToString ();
			yield break;
		}

		// Start fill is progress within the current level: start 100, next 200, exp 150 give 0.5.
		expGauge [id].fillAmount = now / max;
		Debug.Log("KIZUNA :" + id + "\n"+_nowlevel+" "+_nextlevel+ " \nnowlevelStart:"+nowExpstart[id] + " nextLevelStart:"+nextExpstart[id] +"\nnowlevelnext:"+nowExpnext[id]+" nextLevelNext:"+nextExpnext[id]+"\nnowExp:"+nowExp[id]+" getExp:"+getExp[id]+" nextExp"+nextExp[id]);

		yield return halfWait;


		float bar = 0;

		// The bar rises 0.04 per frame (25 frames for a full bar); from 0.5 it takes 13 frames to
		// pass 1 and level up.
		if (_nextlevel - _nowlevel != 0) {
			float _bar = now / max;
			while (_nowlevel < _nextlevel) {
				_bar += 0.04f;
				expGauge [id].fillAmount = _bar;
				if (_bar >= 1) {
					_bar = 0;
					expGauge [id].fillAmount = _bar;
					_nowlevel++;
					iconLevel [id].text = _nowlevel.ToString ();

					// The first level-up activates the particle; later ones restart it.
					if (!ParticleObj [id].activeInHierarchy) {
						ParticleObj [id].gameObject.SetActive (true);
					} else {
						ParticleObj [id].GetComponent<ParticleSystem> ().Stop ();
						ParticleObj [id].GetComponent<ParticleSystem> ().Play ();
					}
					if(!levelUpImg[id].activeInHierarchy){
						levelUpImg[id].SetActive (true);
					}
					// The level-up image pops from 0.2 to full scale over 0.3 s on every level
					// gained.
					levelUpImg [id].transform.localScale = new Vector3 (0.2f, 0.2f, 1);
					levelUpImg [id].transform.DOScale (new Vector3 (1, 1, 1), 0.3f).SetEase (Ease.InOutBounce);
					GameScene.Manager.AudioManager.PlaySoundEffect(GameScene.Manager.AudioManager.GameSe.levelUp);
				}
				yield return null;
			}
			// Fill becomes (bar - nextExpstart) / span of the new level. Example: nextExpstart
			// 200, nextExpnext 350, nowExp 150, getExp 120: bar runs 200 to 270 in steps of 4.8,
			// ending near 70/150.
			max = nextExpnext[id] - nextExpstart[id];
			now = nowExp [id];
			levelup = nextExpstart [id];
			bar = nextExpstart [id];
		} else {
			// No level change: bar runs from progress within the level upward. Start 100, next
			// 200, exp 150, gain 30: bar goes 50 to 80 in steps of 1.2, fill 0.5 to 0.8.
			max = nowExpnext[id] - nowExpstart[id];
			now = nowExp [id] - nowExpstart [id];
			bar = now;
			levelup = 0;
			iconLevel [id].text = _nowlevel.ToString ();
		}

		Debug.Log (bar.ToString()+ "<" + now + "+" + (getExp [id]));
		// Stops on the first frame bar reaches the target and may overshoot by one step; a gain of
		// zero or less skips the loop when bar starts at now.
		while (bar < now + getExp [id]) {
			bar += getExp[id] * 0.04f;
			expGauge [id].fillAmount = (bar - levelup) / max;
			yield return null;
		}
	}

	/// <summary>
	/// Fills the story window with the icon of the member's slot, the title and the character id,
	/// then polls until it reports closed.
	/// </summary>
	IEnumerator showKizunaStoryWin(int idx){
		int cardIdx = kizunaStoryidx [idx];
		KizunaStoryWin.SetKizunaWin (partyIcon [cardIdx], kizunaStoryList [idx], kizunaStoryCharaIDList [idx]);
		KizunaStoryWin.SetWindow_Active ();
		Debug.Log ("showKizunaStoryWin: " + idx);
		while(true){
			if (!KizunaStoryWin.isOpened) {
				break;
			}
			yield return null;
		}
	}

	//スコアゲージのMax、星の数などのリザルトウインドウセットアップ
	void setResultWindow(SimpleJSON.JSONNode drop){
		// The gauge is reset and the score copied before drops are read.
		ScoreGauge.fillAmount = 0;
		score = GameScene.Manager.GameManager.action.PuzzleScore;
		int dropnum = 0;

		// Type 2 entries are cards: each gets a hidden-scale Reward clone and an icon name in
		// cards. Type 1 entries add their count to allDropEviNum; other types are ignored.
		for (int i = 0; i < drop.Count; i++) {
			int _type = drop [i] ["type"].AsInt;
			if (_type == 2) {
				GameObject reward = Instantiate (Reward)as GameObject;
					reward.transform.SetParent (rewardParent, false);
				reward.transform.localScale = new Vector3 (0, 0, 1);
				SimpleJSON.JSONNode checkNode = drop [i] ["id"];
				// The id is read as a string and parsed; a non-numeric id throws FormatException.
				string nameData = cardData.GetCard (int.Parse ((string)checkNode)).SystemName + "_icons";
				cards.Add (nameData);
				reward.SetActive (true);
				rewards.Add (reward);
				dropnum++;
			} else if (_type == 1) {
				allDropEviNum += drop [i] ["count"].AsInt;
			}
		}

		// The dropped-evi row shows only when some evi dropped.
		BonusEvis [1].transform.parent.gameObject.SetActive((allDropEviNum > 0 ? true : false));

		StartCoroutine (setStartSprite ());
	}

	/// <summary>
	/// Loads the drop icons one at a time, in cards order, into the matching reward clones.
	/// </summary>
	IEnumerator setStartSprite(){
		for (int j = 0; j < cards.Count; j++) {
			yield return StartCoroutine (setSprite (cards [j], j));
		}
	}

	//スターの数だけクリアしている場合にクリスタルのアイコンを光らせる
	void setCrystalGetImgs(){
		// With preStar 2, slots 0 and 1 get the held sprite; zero changes nothing.
		if (preStar == 0) {
			return;
		}
		for (int i = 0; i < preStar; i++) {
			CrystalGetImg [i].sprite = CrystalGetSprite;
		}
	}

	/// <summary>
	/// Caches each icon's child parts by name, then takes gained experience and post-clear level
	/// data for every server entry whose uuid matches _party at the same index. An entry in a
	/// different order leaves that slot's values as they were.
	/// </summary>
	void setKizunaWindow(SimpleJSON.JSONNode party, SimpleJSON.JSONNode data){
		for (int i = 0; i < 4; i++) {
			iconLevel[i] = (Icons [i].transform.FindChild ("HeartNum/Num")).GetComponent<Text> ();
			expGauge [i] = (Icons [i].transform.FindChild ("KizunaGauge").GetComponent<Image> ());
			levelUpImg [i] = Icons [i].transform.FindChild ("levelUp").gameObject;
			ParticleObj [i] = Icons [i].transform.FindChild ("Particle").gameObject;
			SkillParticleObj [i] = Icons [i].transform.FindChild ("SkillPar").gameObject;
		}
		for (int i = 0; i < party.Count; i++) {
			for (int j = 0; j < party.Count; j++) {
				if (_party [i] == party [i] ["uuid"].AsInt) {

					getExp[i] = party[i]["exp"].AsInt;
					nextExpnext [i] = party [i] ["levelUp"]["expNext"].AsInt;			
					nextExpstart [i] = party [i] ["levelUp"]["expStart"].AsInt;			
					nextLevel [i] = party [i] ["levelUp"]["level"].AsInt;
					nextExp [i] = party [i] ["levelUp"]["exp"].AsInt;
					preLevel [i] = party [i] ["levelUp"]["level_before"].AsInt;
					break;

				}
			}
		}

		// Must run after preLevel and nextLevel are filled.
		checkKizunaStoryOpened(party);
	}

	//キズナストーリーが開放されてるかどうか
	void checkKizunaStoryOpened(SimpleJSON.JSONNode party){
		kizunaStoryList.Clear ();

		//格納
		for (int i = 0; i < party.Count; i++) {
			for (int j = 0; j < party.Count; j++) {
				if (_party [i] == party [i] ["uuid"].AsInt) {
					int cardID = party [i] ["uuid"].AsInt;
					int scenarioID = SingletonMonoBehaviour<SceneDataManager>.Instance.CardData.GetCard (cardID).CardScenarioLevel;
					int voiceID = SingletonMonoBehaviour<SceneDataManager>.Instance.CardData.GetCard (cardID).VoiceScenarioLevel;
					Debug.Log ("KIZUNASTORY: preLevel" + preLevel [i] + "\nnextLevel" + nextLevel [i] + "\ncardLevel" + scenarioID + "\n");
					// A story unlocks when its level was crossed: preLevel below it and nextLevel
					// at or above. Previous 4, next 6, scenario level 5 unlock the card story; at
					// most one story per member.
					if (preLevel [i] != nextLevel [i]) {
						if (preLevel [i] < scenarioID && nextLevel [i] >= scenarioID) {
							kizunaStoryList.Add (SingletonMonoBehaviour<SceneDataManager>.Instance.CardData.GetCard (cardID).CardScenariolTitle);
							kizunaStoryidx.Add (i);
							kizunaStoryCharaIDList.Add (SingletonMonoBehaviour<SceneDataManager>.Instance.CardData.GetCard (cardID).CharacterID);
							Debug.Log ("CardStory解放" + _party [i]);
						} else if (preLevel [i] < voiceID && nextLevel [i] >= voiceID) {
							kizunaStoryList.Add (SingletonMonoBehaviour<SceneDataManager>.Instance.CardData.GetCard (cardID).VoiceScenarioTitle);
							kizunaStoryidx.Add (i);
							kizunaStoryCharaIDList.Add (SingletonMonoBehaviour<SceneDataManager>.Instance.CardData.GetCard (cardID).CharacterID);
							Debug.Log ("VoiceStory解放" + _party [i]);
						}

					}
					break;
				}
			}
		}
	}

	//　リトライボタン
	public void Retry(){
		// Shows the heart cost before opening the confirmation window.
		heartNum.text = SingletonMonoBehaviour<multi.SceneDataManager>.Instance.StageData.ConstHeart.ToString ();
		RetryWindow.Init ();
		RetryWindow.WindowOpenAnimation ();
	}

	/// <summary>
	/// Posts puzzleStartAPI with the stage's party (the first saved party when none is set) and
	/// retry 0; the reply goes to PuzzleAPIFinish. The party must have at least four members.
	/// </summary>
	public void RetryConfirm(){
		if (isTapped) { return; }
		isTapped = true;
		StageDataManager StageData = SingletonMonoBehaviour<multi.SceneDataManager>.Instance.StageData;

		int[] party = new int[4];
		if (StageData.party == null) {
			StageData.party = SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PartyData.PartyInfo [0];
		}
		for (int i = 0; i < 4; i++) {
			party [i] = StageData.party.member [i].uuid;
		}
		WWWForm data = new WWWForm ();
		Hashtable param = new Hashtable () {
			{ "party", party },
			{ "mapId", StageData.MapId },
			{ "stageId", StageData.stageID },
			{ "retry", 0 }
		};
		data.AddField ("uid", SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
		data.AddField ("params", JsonMapper.ToJson (param));

		StartCoroutine (
			NetworkManager.Post (
				delegate(SimpleJSON.JSONNode Data) {
					PuzzleAPIFinish (Data);
				},
			data,
			"puzzleStartAPI",
			0
			)
		);
	}

	public void RetryCancel(){
		RetryWindow.WindowCloseAnimation ();
	}

	//　マップに戻るボタン
	public void GoMapScene(){
		if (isTapped) { return; }
		isTapped = true;
		StartCoroutine (GoMapSceneCo());
	}

   /// <summary>
   /// In debug mode it cleans up and loads the map at once, skipping the dialogue.
   /// </summary>
   IEnumerator GoMapSceneCo(){
        if (GameScene.Manager.GameManager.action.isDebug){
            GameScene.Manager.StageManager.DeleteIcon();
            GameScene.Manager.PieceManager.action.DeleteParticle();
            GameScene.Manager.AudioManager.audioManager.SeUnload();

            SingletonMonoBehaviour<multi.SceneLoadManager>.Instance.LoadNextScene(SceneState.Map);

            GameScene.Manager.PieceManager.action.DeleteCache();

            torretroLib.SingletonMonoBehaviour<Live2dController>.Instance.DeleteLive2D();

            yield break;
        }
		// A closing dialogue plays on a first clear, or when the stage has conversation and replay
		// is on; the result BGM fades over 2 s meanwhile.
		if ((SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.isConversation==1 && SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isPuzzleReplay==1)
			|| SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.isClear == 0) {
			resultBGM.DOFade (0, 2f);
			yield return StartCoroutine (GoDialogue ());
		}

		GameScene.Manager.StageManager.DeleteIcon ();
		// The loaded stage bytes are dropped before leaving the scene.
		SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.stageDataBytes = null;

		if (isTutorial) {
			// Tutorial players go to tutorial progress 8 with stage id 1 instead of the map.
			SingletonMonoBehaviour<SceneLoadManager>.Instance.tutorialProgress = 8;
			SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadTutorial ();
			SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.stageID = 1;

			GameScene.Manager.PieceManager.action.DeleteParticle();
			GameScene.Manager.AudioManager.audioManager.SeUnload();
			GameScene.Manager.PieceManager.action.DeleteCache();
			torretroLib.SingletonMonoBehaviour<Live2dController>.Instance.DeleteLive2D();
			yield return 0;
		} else {
			GameScene.Manager.PieceManager.action.DeleteParticle();
			GameScene.Manager.AudioManager.audioManager.SeUnload();
			SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.Map);
			GameScene.Manager.PieceManager.action.DeleteCache();
			torretroLib.SingletonMonoBehaviour<Live2dController>.Instance.DeleteLive2D();
		}
	}

	//　マップ側API関数
	void PuzzleAPIFinish (SimpleJSON.JSONNode apiData)
	{
		// On an error, isTapped is reset so Retry can be confirmed again.
		if(!SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.APIErrorCheck(apiData, SceneState.Map, string.Empty, "puzzleStartAPI")){isTapped = false;return;}

		// Stores the server's heart count, releases game resources and reloads the game scene.
		SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.CurHeart = apiData["player"]["heart"].AsInt;
		GameScene.Manager.PieceManager.action.DeleteParticle ();
		GameScene.Manager.AudioManager.audioManager.SeUnload();
		GameScene.Manager.PieceManager.action.DeleteCache();
		torretroLib.SingletonMonoBehaviour<Live2dController>.Instance.DeleteLive2D();
		SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene (SceneState.Game);
	}

	//　ダイアログ開始関数
	IEnumerator GoDialogue(){
		// Without the DialogueSet prefab, it returns at once; otherwise the puzzle mask is shown
		// when the dialogue starts and the coroutine waits for dialogueFileB to finish.
		Dialogue.mDialogueManager dialogueset = Resources.Load<Dialogue.mDialogueManager> ("DialogueSet");
		if (dialogueset != null) {
			Dialogue.mDialogueManager dm = Instantiate (dialogueset);
			dm.DialogueStart += delegate {
				FadeInPuzzleMask ();
			};

			yield return StartCoroutine (dm.GetComponent<Dialogue.mDialogueManager> ().StartDialogue (GameScene.Manager.StageManager.dialogueFileB, true));
		}
	}
		
	void FadeInPuzzleMask () {
		GameScene.Manager.GameManager.action.PuzzleMask.SetActive (true);
	}

	void fadeOutBGMObj() {
		GameScene.Manager.GameManager.action.BGMFadeOut ();
	}

	/// <summary>
	/// Type 1 runs the result tutorial and type 2 the bond tutorial; any other value only shows the
	/// window.
	/// </summary>
	IEnumerator ResultTutorialProcess(int type){
		
		puzzleTutorialwin.gameObject.SetActive (true);
		switch (type) {
		case 1:
			yield return StartCoroutine (puzzleTutorialwin.ResultTutorialCo ());
			break;
		case 2:
			yield return StartCoroutine (puzzleTutorialwin.KizunaTutorialCo ());
			break;
		}
	}

	IEnumerator setSprite(string name, int j){
		// Loads the bundle named name from the local cache and takes its name+".png" sprite;
		// Unload(false) frees the bundle while keeping the loaded sprite.
		using (WWW www = new WWW ("file://" + SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.CachePath + @name)) {
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null) {
				rewards [j].GetComponent<Image> ().sprite = bundle.LoadAsset<Sprite> (string.Format (@"{0}.png", name));
				bundle.Unload (false);
			} else {
				Debug.LogError ("GameClearProcess:");
				print ("Fail to Load: " + name);
			}
		}
	}

	IEnumerator setIconSprite(){

		// One currency icon is used for both the event point and skill bonus images.
		string iconName=SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.PointCurrencyName + "_icon";
		using (WWW www = new WWW ("file://" + SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.CachePath + @iconName)) {
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null) {
				EventPointIcon.sprite = bundle.LoadAsset<Sprite> (string.Format (@"{0}.png", iconName));
				SkillBonusIcon.sprite = bundle.LoadAsset<Sprite> (string.Format (@"{0}.png", iconName));
				bundle.Unload (false);
			} else {
				Debug.LogError ("GameClearProcess:Fail to Load : " + iconName);
			}
			// The event point icon shows whenever points were earned, even if loading failed.
			EventPointIcon.gameObject.SetActive ((getEventPointNum > 0) ? true : false);
		}
	}
	//リザルトで流すBGMのSEがデザインの修正が入ったので追加
	IEnumerator setResultBGM(){
		// Loads the result.mp3 clip from the cached "result" bundle and routes the source through
		// GameAudioManager as BGM; resultWindowAnim plays it.
		using (WWW www = new WWW ("file://" + SingletonMonoBehaviour<multi.SceneDataManager>.Instance.GameData.CachePath + @"result")) {
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null) {
				resultBGM.clip = bundle.LoadAsset<AudioClip> (string.Format (@"{0}.mp3", "result"));
				GameAudioManager.SetAudioSource (ref resultBGM, GameAudioType.BGM);
				bundle.Unload (false);
			} else {
				Debug.LogError ("GameClearProcess: ");
				print ("Fail to Load: result");
			}
		}
	}

	//Cardのicon画像をロードしてくる
	IEnumerator setcardIconl(string fileName, int i){
		//キャッシュに入っている場合はキャッシュから読み込む
		if(System.IO.File.Exists(DLManager.CachePath + fileName)){
			partyIcon[i] = DLManager.LoadCache (fileName);
			yield break;
		}

		string fullPath = SingletonMonoBehaviour<multi.DLManager>.Instance.UrlBuilder(multi.DLManager.FileServerPath + multi.DLManager.FileTablePath (fileName));
		using (WWW www = new WWW (fullPath)) {
			yield return www;
			AssetBundle bundle = www.assetBundle;
			if (bundle != null) {
				partyIcon[i] = bundle.LoadAsset<Sprite> (string.Format (@"{0}.png", fileName));
				bundle.Unload (false);
			} else {
				Debug.LogError ("GameClearProcess: ");
				print ("Fail to Load: " + fileName);
			}
		}
	}
}
