/*
 * Runs the failure flow of a puzzle stage. goGameOverProcess shows this panel and starts
 * ExecuteContinue, which plays the lose motion, waits, and then either backs out because the stage
 * was cleared, uses a free continue, or opens the continue window and polls GameManager until the
 * lose state ends. Continue, NoButton, QuitGame and Retry share the isTapped guard, so only one
 * action runs until a server callback or IsTapFalse clears it. Continue and QuitGame both post
 * through Consume_Crystal, where isContinue picks the continue API or the game-over API, while
 * Retry posts the puzzle start API and reloads the game scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using GameScene.Manager;
using multi;
using torretroLib;

public class GameOverProcess : MonoBehaviour
{
		/// <summary>
		/// Overlay faded to alpha 0.7 behind the windows; Awake makes it transparent and hidden.
		/// </summary>
		public Image Curtain;
		public WindowAnimation ContinueWindow;
		public WindowAnimation RetryWindow;
		public GameObject GameOverWindow;
		public GameObject ContinueWindow_img;
		public Text heartNum;

		[Header("Continue Num")]
		public Text crystal_num;
		public Text crystal_num_need;
		public Text move_num_need;

		[Header("Continue Sprite")]
		public Sprite MoveSprite;
		public Sprite TimeSprite;

		PlayerDataManager playerData;
		PartyDataManager partyData;
		StageDataManager stageData;
		
		/// <summary>
		/// Set in Awake, so it refers to the most recently awakened instance and lets other code
		/// reach this panel.
		/// </summary>
		public static GameOverProcess action;
		/// <summary>
		/// Crystal count seen on the previous Update; it is static, so every instance shares it.
		/// </summary>
		public static int PreNum_Crystal;
		/// <summary>
		/// Read by Consume_Crystal: true posts to the continue API and false to the game-over API.
		/// </summary>
		bool isContinue;
    /// <summary>
    /// Image on ContinueWindow_img whose sprite tells whether a continue grants moves or time.
    /// </summary>
    private Image now;
	[System.NonSerialized]public bool isTapped;
		/// <summary>
		/// Awake caches the managers and the Image before it hides the whole panel, so
		/// goGameOverProcess can rely on them once it shows the panel again.
		/// </summary>
		void Awake(){
			now = ContinueWindow_img.GetComponent<Image>();
				action = this;
				playerData = SceneDataManager.Instance.PlayerData;
				partyData = SceneDataManager.Instance.PartyData;
				stageData = SceneDataManager.Instance.StageData;
		
				crystal_num.text = playerData.CurCrystal.ToString ();
				Curtain.color = new Color(1, 1, 1, 0);
				Curtain.gameObject.SetActive (false);
				gameObject.SetActive (false);
		}

		/// <summary>
		/// Rewrites the label only when the count changed. For example, PreNum_Crystal 10 and
		/// CurCrystal 7 set the text to "7" and PreNum_Crystal to 7, and later frames skip the
		/// rewrite until the count moves again.
		/// </summary>
		void Update(){
				if (multi.SceneDataManager.Instance.PlayerData.CurCrystal != PreNum_Crystal) {
						crystal_num.text = multi.SceneDataManager.Instance.PlayerData.CurCrystal.ToString ();
						Debug.Log ("クリスタル所持数更新");
				}
				PreNum_Crystal = SceneDataManager.Instance.PlayerData.CurCrystal;
		}

		/// <summary>
		/// StageType 1 picks MoveSprite and 2 picks TimeSprite; any other value leaves the sprite
		/// as it was. The panel is activated before StartCoroutine because Unity cannot start a
		/// coroutine on an inactive object.
		/// </summary>
		public void goGameOverProcess(){
				if (stageData.StageType == 1) {
            now.sprite = MoveSprite;
				} else if (stageData.StageType == 2) {
            now.sprite = TimeSprite;
				}
				gameObject.SetActive (true);
				StartCoroutine (ExecuteContinue ());
		}
	
		IEnumerator ExecuteContinue(){
				GameManager.action.BGMFadeOut ();
				Debug.Log ("Live2dのモーション、BGM再生");
				Live2dController.Instance.MotionChange("lose");
				// The wait lets the lose motion play, and the check after it catches a clear that
				// happened in the meantime.
				yield return new WaitForSeconds (2.5f);
				if (GameManager.action.ClearFlag || GameManager.action.ClearJudgement ()) {
						gameObject.SetActive (false);
						yield break;
				}
				// The flag is reset before continuing, so a free continue is used only once.
				if (GameManager.FreeContinue) {
						GameManager.FreeContinue = false;
						GameManager.action.Continue ();
						yield break;
				}
				AudioManager.PlaySoundEffect (AudioManager.GameSe.lose, 1.0f);
				setContinueWindow ();
				Curtain.gameObject.SetActive (true);
                Curtain.DOFade(0.7f, 1.0f);
				ContinueWindow.Init ();
				ContinueWindow.WindowOpenAnimation ();
        if (!stageData.isDebug)
        {
            UnityAnalytics.StageFailedEvent(stageData.stageID.ToString(), GameManager.action.PuzzleScore, GameManager.action.EviCount);
        }
				// Polls every 0.1 s until the stage is cleared or loseFlag drops. When loseFlag
				// drops without a clear, GetContinueData fades the curtain, so the panel is hidden
				// here only after a clear.
				while (!GameManager.action.ClearFlag && GameManager.action.loseFlag) {
						yield return new WaitForSeconds (0.1f);
				}
				if (GameManager.action.ClearFlag) {
						Curtain.gameObject.SetActive (false);
						gameObject.SetActive (false);
				}
		}

		/// <summary>
		/// Reached from QuitGame with isContinue false. It deletes the local save data, fades in
		/// the curtain and the game-over image from transparent, waits 2 s, and then posts the
		/// game-over request through Consume_Crystal.
		/// </summary>
		IEnumerator ExecuteGameOver(){
				TorretroSaveDataSchema.instance.DeleteData();
				GameManager.action.BGMFadeOut ();
				Curtain.gameObject.SetActive (true);
				Curtain.DOFade (0.7f, 1.0f);
				if (ContinueWindow.gameObject.activeInHierarchy) {
						ContinueWindow.WindowCloseAnimation ();
				}
				Image img = GameOverWindow.GetComponent<Image>();
				img.color = new Color (1, 1, 1, 0);
				GameOverWindow.SetActive (true);
				img.DOFade (1.0f, 1.0f);
				AudioManager.PlaySoundEffect (AudioManager.GameSe.gameOver, 1.0f);

				yield return new WaitForSeconds (2);
	
				Consume_Crystal ();
		}
		/// <summary>
		/// Builds the form with uid and a JSON params string that holds the uuids of the first four
		/// party members, map, stage and retry 0. stageData.party must already hold four members.
		/// The reply goes to GetContinueData or GetGameOverData according to isContinue.
		/// </summary>
		public void Consume_Crystal(){
			WWWForm header = new WWWForm ();
			int[] puzzleParty = new int [4];

			for (int i = 0; i < puzzleParty.Length; i++) {
				puzzleParty [i] = stageData.party.member[i].uuid;
				Debug.Log ("uid = " + stageData.party.member [i].uuid);
			}
			
			IDictionary dic = new Hashtable ();
			dic.Add ("party" , puzzleParty);
			dic.Add ("mapId", stageData.MapId);
			dic.Add ("stageId", stageData.stageID);
			dic.Add ("retry" , 0);

			header.AddField ("uid", playerData.Uid);
			header.AddField ("params" , MiniJSON.Json.Serialize(dic));

			if (isContinue) {
				StartCoroutine (NetworkManager.Post (GetContinueData,
				                                                                     header,
				                                                                     "puzzleContinueAPI", 0));
			} else {
				StartCoroutine (NetworkManager.Post (GetGameOverData,
				                                                                     header,
				                                                                     "puzzleGameOrverAPI", 0));
			}
	}

		/// <summary>
		/// When the error check fails, isTapped is cleared so the player can tap again, and the
		/// window stays open. On success the crystal count comes from the server reply, the curtain
		/// fades out over 0.5 s before DeleteCurtain hides it, and GameManager.Continue ends the
		/// polling loop in ExecuteContinue.
		/// </summary>
		public void GetContinueData(SimpleJSON.JSONNode data){
				if (!SceneDataManager.Instance.checkError.APIErrorCheck (data, SceneState.Game, string.Empty, string.Empty)) {
						isTapped = false;
						return;
				}
				playerData.CurCrystal = data ["player"]["crystal"].AsInt;
				ContinueWindow.WindowCloseAnimation ();
				Curtain.DOFade (0, 0.5f).OnComplete (DeleteCurtain);
				AudioManager.PlaySoundEffect (AudioManager.GameSe.gameContinue, 1.0f);
				GameManager.action.Continue ();
				// Reset so that a later quit takes the game-over path.
				isContinue = false;
        UnityAnalytics.StageContinueEvent(stageData.stageID.ToString(), GameManager.action.PuzzleScore, GameManager.action.EviCount);
		isTapped = false;
		}

		/// <summary>
		/// After a successful reply it reports analytics, releases particles, sounds and Live2D,
		/// and loads the Map scene.
		/// </summary>
		public void GetGameOverData(SimpleJSON.JSONNode data){
				if (!SceneDataManager.Instance.checkError.APIErrorCheck (data, SceneState.Game, string.Empty, string.Empty)) {
						isTapped = false;
						return;
				}
        UnityAnalytics.StageGameOverEvent(stageData.stageID.ToString(), GameManager.action.PuzzleScore, GameManager.action.EviCount);
				Debug.Log ("GameOverProcess: GameOver");
				PieceManager.action.DeleteParticle ();
				AudioManager.audioManager.SeUnload();
				SceneLoadManager.Instance.LoadNextScene (SceneState.Map);
			PieceManager.action.DeleteCache ();
			Live2dController.Instance.DeleteLive2D ();
			isTapped = false;
	}

		public void Continue(){
				if (isTapped)
						return;
				isTapped = true;
				isContinue = true;
				Consume_Crystal ();
		}
		/// <summary>
		/// Swaps the continue window for the retry window, which shows the stage heart cost.
		/// isTapped stays true here, so QuitGame and Retry ignore taps until IsTapFalse is called.
		/// </summary>
		public void NoButton(){
		if(isTapped) return;
		isTapped = true;
		ContinueWindow.WindowCloseAnimation ();
				heartNum.text = stageData.ConstHeart.ToString ();
				RetryWindow.Init ();
				RetryWindow.WindowOpenAnimation ();
		}

		/// <summary>
		/// The panel is re-activated if hidden, because the coroutine below needs an active object.
		/// </summary>
		public void QuitGame(){
		if(isTapped) return;
		isTapped = true;
		isContinue = false;
				if (RetryWindow.gameObject.activeInHierarchy) {
						RetryWindow.WindowCloseAnimation ();
				}
				if (!gameObject.activeInHierarchy) {
						gameObject.SetActive (true);
				}
				StartCoroutine (ExecuteGameOver ());
		}

		/// <summary>
		/// When no party is set, it falls back to the first saved party. It then posts the puzzle
		/// start API with the same params shape as Consume_Crystal, serialized with LitJson.
		/// </summary>
		public void Retry(){
		if(isTapped) return;
		isTapped = true;
			int[] puzzleParty = new int [4];
			
			if (stageData.party == null)	stageData.party = SceneDataManager.Instance.PartyData.PartyInfo[0];
			for (int i = 0; i < 4; i++) {
					puzzleParty [i] = stageData.party.member [i].uuid;
			}
			
			WWWForm header = new WWWForm ();
			
			IDictionary dic = new Hashtable ();
			dic.Add ("party" , puzzleParty);
			dic.Add ("mapId", stageData.MapId);
			dic.Add ("stageId", stageData.stageID);
			dic.Add ("retry" , 0);
			
			header.AddField ("uid", playerData.Uid);
			header.AddField ("params" , LitJson.JsonMapper.ToJson(dic));
			if (StageDataManager.isAutomaticPlay)
				gameObject.SetActive (true);
			StartCoroutine (NetworkManager.Post (PuzzleAPIFinish,
		                                                header,
		                                                "puzzleStartAPI", 0));
	}

		/// <summary>
		/// A failed check only clears isTapped. On success it deletes the local save, stores the
		/// heart count returned by the server, releases resources and reloads the Game scene, which
		/// restarts the stage.
		/// </summary>
		private void PuzzleAPIFinish(SimpleJSON.JSONNode data) {
				if (!SceneDataManager.Instance.checkError.APIErrorCheck (data, SceneState.Map, string.Empty, "puzzleStartAPI")) {
						isTapped = false;
						return;
				}
				TorretroSaveDataSchema.instance.DeleteData();
				playerData.CurHeart = data ["player"] ["heart"].AsInt;
				PieceManager.action.DeleteParticle ();
				AudioManager.audioManager.SeUnload();
				SceneLoadManager.Instance.LoadNextScene(SceneState.Game);
				PieceManager.action.DeleteCache ();
				Live2dController.Instance.DeleteLive2D ();
		}

		/// <summary>
		/// OnComplete target of the curtain fade in GetContinueData.
		/// </summary>
		void DeleteCurtain(){
				Curtain.gameObject.SetActive (false);
		}
		void setContinueWindow(){
				crystal_num.text = playerData.CurCrystal.ToString ();
				move_num_need.text = stageData.ContinueMove.ToString();
				crystal_num_need.text = stageData.ContinueCrystal.ToString();
		}
		
		/// <summary>
		/// Lets other components re-enable the buttons after a tap has locked them.
		/// </summary>
		public void IsTapFalse() {
				isTapped = false;
		}
		
		public void setCrystalNum() {
				crystal_num.text = playerData.CurCrystal.ToString();
		}
}
