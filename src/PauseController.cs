/*
 * Drives the in-game pause menu and its follow-up dialogs. Pause opens only from the Playing
 * state, fades in a curtain and switches the game to Pause. The map and retry dialogs replace the
 * pause window and can go back to it. Confirming the map leaves for the Map scene after clearing
 * particles, save data, sound effects, cache and Live2D. Confirming retry first posts the party
 * and stage to the puzzle start API, and on a good response it does the same cleanup and reloads
 * the Game scene.
 */
using System.Collections;
using torretroLib;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using multi;

public class PauseController : MonoBehaviour{

	public Text heartNum;

	public Image Curtain;

	public WindowAnimation pauseWinAnim;

	public WindowAnimation mapWinAnim;

	public WindowAnimation retryWinAnim;

	public PartySelectScene.SkillExplanationWindow skillcheck;

	public Text stageNum;

	private bool isTapped;


	void Awake()
	{
		//カーテン非表示
		Curtain.color = new Color(1,1,1,0);
		// The curtain starts fully transparent and inactive, so the first fade-in starts from
		// zero.
		Curtain.gameObject.SetActive(false);

		pauseWinAnim.gameObject.SetActive(false);
		mapWinAnim.gameObject.SetActive(false);
		retryWinAnim.gameObject.SetActive(false);

		//ハート数の表示
		heartNum.text = SingletonMonoBehaviour<SceneDataManager>.Instance.StageData.ConstHeart.ToString();

		// The whole pause control stays hidden unless the tutorial value equals 5.
		if( SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isTutorial != 5 ){//// チュートリアル挙動
			// 非表示
			this.gameObject.SetActive(false);
		}
	}
	//一時停止ボタン
	public void Pause()
	{
		if (GameScene.Manager.GameManager.curState == GameScene.Manager.GameState.Playing) {
			//　ポーズウィンドウの呼び出し
			this.pauseWinAnim.Init();
			if( this.stageNum ){
				this.stageNum.text = GameScene.Manager.GameManager.action.stageData.stageNo.ToString();	
			}
			// カーテンを表示
			this.Curtain.gameObject.SetActive(true);
			// The curtain fades to 70% opacity over one second while the window opens. Switching
			// to Pause keeps PieceController from running its selector, which runs only in Playing
			// or DropAndSpawn.
			CurtainFadeIn();
			pauseWinAnim.WindowOpenAnimation();
			GameScene.Manager.GameManager.SetState(GameScene.Manager.GameState.Pause);
		}
	}

	/// <summary>
	/// マップに戻るボタン
	/// </summary>
	public void GoMapButton()
	{
		this.mapWinAnim.Init();
		this.mapWinAnim.WindowOpenAnimation();
		this.pauseWinAnim.WindowCloseAnimation();
	}

	/// <summary>
	/// 宝使わずにもう一度ボタン
	/// </summary>
	public void RetryButton()
	{
		this.retryWinAnim.Init();
		this.retryWinAnim.WindowOpenAnimation();
		this.pauseWinAnim.WindowCloseAnimation();
	}

	/// <summary>
	/// レジュームボタン
	/// </summary>
	public void ResumeButton()
	{

		pauseWinAnim.WindowCloseAnimation();
		// The curtain fades to zero over half a second, and CurtainDelete deactivates it only when
		// that tween completes, while the state returns to Playing at once.
		CurtainFadeOut();
		ResumeEvent();
	}
	/// <summary>
	/// スキル一覧ボタン
	/// </summary>
	public void SkillCheckButton(){
		skillcheck.OpenWindow( torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PartyData.SelectedParty );
		if (StageDataManager.isAutomaticPlay) {
			StageDataManager.isAutomaticSusumu = true;
		}
	}
	/// <summary>
	/// ギミックチュートリアル
	/// </summary>
	public void GimmickTutorialButton(){
		GameScene.Manager.GameManager.action.StartGimTutorial();
	}
	//マップに戻るOKボタン
	public void MapOK()
	{	
		GameScene.Manager.PieceManager.action.DeleteParticle();

		//プレイデータ削除
		TorretroSaveDataSchema.instance.DeleteData();

		//SE解放
		GameScene.Manager.AudioManager.audioManager.SeUnload();

		torretroLib.SingletonMonoBehaviour<multi.SceneLoadManager>.Instance.LoadNextScene(SceneState.Map);

		//キャッシュ消しちゃった($ ^ェ^ $)
		GameScene.Manager.PieceManager.action.DeleteCache();

		torretroLib.SingletonMonoBehaviour<multi.Live2dController>.Instance.DeleteLive2D();
	}

	//マップに戻るウィンドウの戻るボタン
	public void MapBack()
	{

		this.mapWinAnim.WindowCloseAnimation();
		this.pauseWinAnim.WindowOpenAnimation();
	}

	//宝を使わずにもう一度挑戦するボタン
	public void RetryOK()
	{
		// This flag guards against sending the start request twice. It is reset only when the API
		// check fails, because success leaves the scene.
		if( isTapped ) return;
		isTapped = true;

		StageDataManager stageData = SingletonMonoBehaviour<multi.SceneDataManager>.Instance.StageData;
		//パーティー格納
		int [] party = new int[4];

		if(stageData.party == null)
		{
			// If the stage data holds no party, the first saved party is used and written back to
			// the stage data.
			stageData.party = SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PartyData.PartyInfo[0];
		}

		//ユーザーのパーティー情報のみを格納
		for (int i = 0; i < 4; i++) {

			//パーティー格納
			party [i] = stageData.party.member [i].uuid;
		}

		//もう一度通信を行う
		WWWForm form =new WWWForm( ); 
		// The request carries exactly four member uuids, so the chosen party must have at least
		// four members. The map and stage ids come from the stage data, and retry is sent as 0.
		IDictionary param;
		param = new Hashtable ();
		param.Add("party",party);
		param.Add("mapId",stageData.MapId);
		param.Add("stageId",stageData.stageID);
		param.Add("retry",0);

		form.AddField( "uid", SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);

		form.AddField("params", JsonMapper.ToJson(param));	

		// The response goes to PuzzleAPIFinish, and the same API label is passed to the error
		// check there.
		StartCoroutine(NetworkManager.Post(PuzzleAPIFinish,form,"puzzleStartAPI"));

	}

	//戻るボタン
	public void RetryBack()
	{
		this.retryWinAnim.WindowCloseAnimation();
		this.pauseWinAnim.WindowOpenAnimation();
	}
	//ポーズ解除ボタン
	public void ResumeEvent()
	{
		GameScene.Manager.GameManager.SetState(GameScene.Manager.GameState.Playing);
	}
	//カーテンフェードイン
	private void CurtainFadeIn()
	{
		this.Curtain.DOFade(0.7f, 1.0f);
	}
	//カーテンフェードアウト
	private void CurtainFadeOut()
	{
		this.Curtain.DOFade(0.0f, 0.5f)
			.OnComplete(this.CurtainDelete);
	}
	//カーテンオブジェクト削除
	private void CurtainDelete()
	{
		this.Curtain.gameObject.SetActive(false);
	}


	/// <summary>
	/// 体力を使ってもう一度挑戦する
	/// </summary>
	/// <param name="apiData">API data.</param>
	private void PuzzleAPIFinish(SimpleJSON.JSONNode apiData)
	{
		// On a failed check the button is re-enabled and nothing is cleared, so the state stays as
		// it is and the player can try again.
		if(  ! SingletonMonoBehaviour<multi.SceneDataManager>.Instance.checkError.APIErrorCheck( apiData, torretroLib.SceneState.Map , string.Empty,"puzzleStartAPI") )
		{
			isTapped = false;
			return;
		}	

		//プレイデータ削除
		TorretroSaveDataSchema.instance.DeleteData();

		// The heart count from player.heart in the response replaces the locally held value before
		// the Game scene reloads.
		SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.CurHeart = apiData["player"]["heart"].AsInt;
		GameScene.Manager.PieceManager.action.DeleteParticle();

		//SE解放
		GameScene.Manager.AudioManager.audioManager.SeUnload();

		//次のシーンに移動
		torretroLib.SingletonMonoBehaviour<multi.SceneLoadManager>.Instance.LoadNextScene(torretroLib.SceneState.Game);

		//キャッシュ消しちゃった($ ^ェ^ $)
		GameScene.Manager.PieceManager.action.DeleteCache();

		torretroLib.SingletonMonoBehaviour<multi.Live2dController>.Instance.DeleteLive2D();
	}
}
