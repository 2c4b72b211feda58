///////////////////////////////
//    MAPブロック用ポップアップ
///////////////////////////////
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using LitJson;
using SimpleJSON;
using torretroLib;
using multi;

/// <summary>
/// Popup for one map block. A released block shows the checked window. Otherwise the popup shows
/// the star and crystal costs, sends the release request and, on success, plays the block's
/// dialogue and then the map's release animation.
/// </summary>
public class BlockWindow : MonoBehaviour {
	private MapBlock block;

	public MapEndrollManager endrollWin;

	[Header("ウインドウ")]
	public Image Curtain;
	public GameObject CheckWin;
	public GameObject CheckedWin;
	public GameObject CrystalWin;

	[Header("その他")]
	public GameObject StarButton;
	public Text allStarNum;
	public Text starNum;
	public Text crystalNum;

	public AudioClip checkedSound;

	private int allStar;

	private WindowAnimation CheckwinAnim;
	private WindowAnimation CheckedWinAnim; 
	private WindowAnimation CrystalWinAnim;

	/// <summary>
	/// Set to true only after a successful release response. DialogueStart reads it to darken the
	/// curtain and fade it back out, and GoNext reads it so the release animation fires once.
	/// </summary>
	private bool isNowReleased;

	private WaitForSeconds waitThree = new WaitForSeconds(0.3f);

	//タップ防止&エラー防止
	private bool isTap;

	public void BlockWindow_Active(MapBlock _block,int _allStar){
		
		gameObject.SetActive(true);
		block = _block;
		allStar = _allStar;

		fadeInCurtain();

		//クリア済みならば
		if(block.isRelease == 1) {
			CheckedWindow_Active();
			return;
		} else if(!CheckwinAnim) {
			CheckwinAnim = CheckWin.GetComponent<WindowAnimation>();
		}

		// The star button works only when the total stars cover the cost. For example, allStar 12
		// against star 12 enables it, while 11 greys it to 70% and disables it.
		if(allStar >= block.star) {
			StarButton.GetComponent<Image>().color = new Color(1f,1f,1f,1f);
			StarButton.GetComponent<Button>().enabled = true;
			starNum.color = new Color(1f,1f,1f,1f);
		} else {
			StarButton.GetComponent<Image>().color = new Color(0.7f,0.7f,0.7f,1);
			StarButton.GetComponent<Button>().enabled = false;
			starNum.color = new Color(0.7f, 0.7f, 0.7f, 1);
		}

		allStarNum.text = _allStar.ToString();
		starNum.text = _block.star.ToString();
		crystalNum.text = _block.crystal.ToString();

		CheckwinAnim.Init();
		CheckwinAnim.WindowOpenAnimation();
	}

	public void BlockWindow_InActive(){
		CheckwinAnim.WindowCloseAnimation();
		fadeOutCurtain();
	}

	public void CheckedWindow_Active(){
		if(CheckedWinAnim == null) {
			CheckedWinAnim = CheckedWin.GetComponent<WindowAnimation>();
			CheckedWinAnim.Init();
		}

		CheckedWinAnim.WindowOpenAnimation();
	}

	public void CheckedWindow_InActive(){
		CheckedWinAnim.WindowCloseAnimation();
		fadeOutCurtain();
	}

	/// <summary>
	/// Swaps the check window for the crystal window. The curtain stays up.
	/// </summary>
	public void CrystalWindow_Active(){
		CheckwinAnim.WindowCloseAnimation();

		if(CrystalWinAnim == null) {
			CrystalWinAnim = CrystalWin.GetComponent<WindowAnimation>();
			CrystalWinAnim.Init();
		}

		CrystalWinAnim.WindowOpenAnimation();
	}

	public void CrystalWindow_InActive(){
		CrystalWinAnim.WindowCloseAnimation();
		fadeOutCurtain();
	}

	public void GoNext(){
		if(isNowReleased) {
			//解放演出開始
			MapSceneManager.manager.BlockReleaseAnimation();
			isNowReleased = false;
		}
	}

	public void StartDialogue(){
		StartCoroutine(DialogueStart());
	}

	//解放アクション
	public void BlockAPI(int type){

		//タップ防止
		if (isTap) {
			return;
		}
		isTap = true;

		//ウィンドウを閉じる
		if (type == 1) {
			CrystalWinAnim.WindowCloseAnimation ();
		} else {
			CheckwinAnim.WindowCloseAnimation ();
		}

		//ブロック解放API
		JsonData blockParams = new JsonData ();
		WWWForm form = new WWWForm ();
		form.AddField ("uid", SceneDataManager.Instance.PlayerData.Uid);
		blockParams ["mapId"] = SceneDataManager.Instance.StageData.MapId;
		blockParams ["blockId"] = block.id;

		//クリスタル解放の場合はクリスタルでの解放であることを通知
		if (type == 0) {
			blockParams ["isCrystal"] = 0;
		} else {
			blockParams ["isCrystal"] = 1;
		}

		form.AddField ("params", blockParams.ToJson ());
		StartCoroutine (NetworkManager.Post (blockAPIFinish, form, "blockReleaseAPI"));
	}

	/// <summary>
	/// When the error check fails, the curtain fade-out runs onFinish, which hides the popup and
	/// clears isTap. When it succeeds, the crystal count is taken from player.crystal in the
	/// response before the release and the dialogue start.
	/// </summary>
	private void blockAPIFinish(JSONNode data){
		
		if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Map)) {

			fadeOutCurtain ();

			return;
		}

		AudioPlayer soundPlayer = GetComponent<AudioPlayer> ();
		if (soundPlayer) {
			soundPlayer.AudioPlay (AudioPlayer.SoundType.special);
		}

		//プレイヤー情報セット
		SceneDataManager.Instance.PlayerData.CurCrystal = data ["player"] ["crystal"].AsInt;

		isNowReleased = true;

		//ブロックを解放
		MapSceneManager.manager.BlockRelease();

		//会話開始
		this.StartDialogue();

	}

	public void fadeInCurtain(){
		Curtain.gameObject.SetActive (true);
		Curtain.DOFade (0.75f, 0.5f);
	}

	public void fadeOutCurtain(){
		Curtain.DOFade (0f, 0.7f).OnComplete (onFinish);
	}

	/// <summary>
	/// Every fade-out ends here, which closes the whole popup and makes taps possible again.
	/// </summary>
	private void onFinish(){
		Curtain.gameObject.SetActive (false);
		this.gameObject.SetActive (false);
		isTap = false;
	}
		
	//再生される会話
	IEnumerator DialogueStart(){
		MapSceneManager.manager.DontAllowTouch.SetActive (true);
		MapSceneManager.manager.FadeBGM (0);

		if (isNowReleased) {
			Curtain.DOFade (1f, 0.5f);
		}

		int blockID = block.id;
		int mapID = MapSceneManager.manager.mapCreator.Map.MapID;

		//会話Prefabをロード
		GameObject DialoguePrefab = Instantiate (Resources.Load<GameObject> ("DialogueSet"));
		yield return StartCoroutine (DialoguePrefab.GetComponent<Dialogue.mDialogueManager> ().StartDialogue ("check" + mapID + "_" + blockID));

		Destroy (DialoguePrefab);
		DialoguePrefab = null;

		//エピローグならばエンドロール
		if (block.isEndroll == 1) {

			MapSceneManager.manager.OpenEndrollWin (() => {
					MapSceneManager.manager.FadeBGM (1f);
					MapSceneManager.manager.DontAllowTouch.SetActive (false);
					if (isNowReleased){
						fadeOutCurtain();
					}
					GoNext ();
			
			});
		} else {

			if (isNowReleased) {
				fadeOutCurtain ();
			}
			MapSceneManager.manager.FadeBGM (1f);
			MapSceneManager.manager.DontAllowTouch.SetActive (false);
			yield return waitThree;
			GoNext ();

		}
	}

}
