/*
 * Shows one speech balloon and walks it through a fixed sequence of steps. Initialize caches the
 * components and the two child texts and hides the object. BalloonFirstProcess fills in talker and
 * line, places the balloon by speaker side and sets the step counter to 1. Each BalloonMoveProcess
 * call then runs the next step: fade in, move up and tint the text, move up again and hide.
 * BalloonClearProcess can cut in at any step.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class mDialogueBalloonObj : MonoBehaviour {

	//フェードイン時の配置直前の位置
	[Header("フェードイン時の初期位置")]
	public Vector2[] FirstPrePos;
	//セリフの発言者の位置による吹き出しの配置位置
	[Header("話者による位置")]
	public Vector2[] FirstPos;
	//吹き出しが送られた時の画像のポジション
	[Header("吹き出し送りによる画像位置")]
	public float[] PosY;
	//無くなる時の位置
	[Header("Clear時の目標位置")]
	public float[] ClearPosX;

	//進行状態
	private int MoveProcessIdx;
	/// <summary>
	/// Step counter: 0 before setup, 1 to 3 for the pending move, 4 once finished or cleared. Both
	/// public animators ignore 0 and anything above 3.
	/// </summary>
	private int balloonProcessIdx;
	/// <summary>
	/// Index into FirstPrePos and FirstPos: 1 for left, 2 for right, 0 otherwise.
	/// </summary>
	private int balloonPosIdx;

	private const string BALLOONPOS_LEFT = "左";
	private const string BALLOONPOS_RIGHT = "右";
	private const string BALLOONOBJ_SERIF = "serif";
	private const string BALLOONOBJ_NAME = "name";

	private Image balloonSprite;
	private CanvasGroup balloonCanvas;
	private RectTransform rectTrans;
	private Text TalkerText;
	private Text SerifText;

	private mainStory.Param myParam;
	private Regex regex;
	/// <summary>
	/// Matches colour tags with or without quotes or '#', ignoring case, such as
	/// &lt;color=#FF0000&gt; or &lt;color="red"&gt;.
	/// </summary>
	private const string regexPattern = "<color=\"*#*[a-z0-9]+\"*>";

	//基本設定
	[Header("細かい設定")]
	public Ease BalloonUpEase = Ease.InQuad;
	public Ease BalloonInEase = Ease.OutBack;
	public Ease BalloonClearEase = Ease.InOutCubic;
	public float BalloonUpTime = 0.2f;
	public float BalloonInTime = 0.23f;
	public float BalloonClearTime = 1f;
	private Vector2 rightBalloonScale = new Vector2(-1, 1);

	// Use this for initialization
	public void Initialize () {
		balloonSprite = GetComponent<Image>();
		balloonCanvas = GetComponent<CanvasGroup>();
		rectTrans = GetComponent<RectTransform>();
		balloonCanvas.alpha = 0;
		// The child objects must be named "name" and "serif".
		TalkerText = transform.FindChild(BALLOONOBJ_NAME).GetComponent<Text>();
		SerifText = transform.FindChild(BALLOONOBJ_SERIF).GetComponent<Text>();

		rectTrans.anchoredPosition = FirstPos[0];
		balloonProcessIdx = 0;

		regex = new Regex(regexPattern, RegexOptions.IgnoreCase);

		gameObject.SetActive(false);
	}

	/// <summary>
	/// 吹き出しオブジェクトを表示させる
	/// </summary>
	/// <param name="balloon">Balloon.</param>
	/// <param name="mainStParam">Main story parameter.</param>
	public void BalloonFirstProcess(Sprite balloon, mainStory.Param mainStParam){

		myParam = mainStParam;
		balloonSprite.sprite = balloon;

		setUpProcess();
		balloonProcessIdx = 1;
	}

	/// <summary>
	/// 吹き出しをアニメーションさせる。順番は 1:最初の登場時、2:一段送り、3:さらに送って消える 4で終了
	/// </summary>
	public void BalloonMoveProcess(){
		if(balloonProcessIdx > 3 || balloonProcessIdx == 0){
			return;
		}

		// Killing without completion lets each step start from the balloon's current position and
		// alpha.
		rectTrans.DOKill(false);
		balloonCanvas.DOKill(false);
		switch(balloonProcessIdx){

			//登場時の動き
			case 1:
				firstProcess();
				break;

			case 2:
				secondProcess();
				break;

			case 3:
				thirdProcess();
				break;

		}
		balloonProcessIdx ++;
	}

	public void BalloonClearProcess(){

		if(balloonProcessIdx > 3 || balloonProcessIdx == 0){
			return;
		}

		rectTrans.DOKill(false);
		balloonCanvas.DOKill(false);

		balloonCanvas.DOFade(0, BalloonClearTime * 0.7f);

		// The exit target depends on the current step: ClearPosX[0] before the first move has run,
		// up to ClearPosX[2], so the array needs three entries.
		rectTrans.DOAnchorPosX(ClearPosX[balloonProcessIdx - 1],BalloonClearTime).SetEase(BalloonClearEase).OnComplete(DestoryProcess);
		balloonProcessIdx = 4;
	}

	/// <summary>
	/// オブジェクトの破棄
	/// </summary>
	public void DestoryProcess(){
		myParam = null;
		TalkerText = null;
		SerifText = null;
		balloonSprite.sprite = null;
		gameObject.SetActive(false);
	}


	//セットアップ
	private void setUpProcess(){

		string position = myParam.position;
		TalkerText.text = myParam.talker;
		SerifText.text = heroineNameReplacer(myParam.text);

		if(position.Equals(BALLOONPOS_LEFT)){
			balloonPosIdx = 1;
			rectTrans.anchoredPosition = FirstPrePos[balloonPosIdx];
		}else if(position.Equals(BALLOONPOS_RIGHT)){
			balloonPosIdx = 2;
			// A right balloon is mirrored with x scale -1, and its texts are flipped again so the
			// two flips cancel and they still read normally.
			rectTrans.localScale = rightBalloonScale;
			TalkerText.GetComponent<RectTransform>().localScale = rightBalloonScale;
			SerifText.GetComponent<RectTransform>().localScale = rightBalloonScale;

			rectTrans.anchoredPosition = FirstPrePos[balloonPosIdx];
		}else{
			balloonPosIdx = 0;
			// With no left or right speaker, the talker name is hidden.
			TalkerText.gameObject.SetActive(false);
			rectTrans.anchoredPosition = FirstPrePos[balloonPosIdx];
		}

		gameObject.SetActive(true);
	}

	//最初の動き
	private void firstProcess(){
		SerifText.rectTransform.anchoredPosition = new Vector2(0,-2);
		balloonCanvas.DOFade(1, BalloonInTime);
		SerifText.rectTransform.DOAnchorPosY(6, BalloonInTime).SetEase(Ease.InQuart);

		if(myParam.animation.ToLower().Equals("shake")){
			rectTrans.anchoredPosition = FirstPos[balloonPosIdx];
			// A shake entry snaps straight into place and shakes only horizontally, strength 150
			// for 0.5 s, instead of easing in.
			rectTrans.DOShakeAnchorPos(0.5f, new Vector2(150, 0), 15, 0, false, true);
		}else{
			rectTrans.DOAnchorPos(FirstPos[balloonPosIdx], BalloonInTime).SetEase(BalloonInEase);
		}
	}

	//吹き出しが二回目以上に変わる時の動き
	private void secondProcess(){
		balloonCanvas.DOFade(0.75f, BalloonUpTime);
		// Once a line has moved up, every colour tag in it is swapped for one fixed colour, so
		// "<color=#FF0000>hi</color>" becomes "<color=\"#1E3A2B\">hi</color>".
		SerifText.text = secondSerifColorChanger(SerifText.text);
		rectTrans.DOAnchorPosY(PosY[1], BalloonUpTime).SetEase(BalloonUpEase);
	}

	//最後の動き
	private void thirdProcess(){
		rectTrans.DOAnchorPosY(PosY[2], BalloonUpTime).SetEase(BalloonUpEase).OnComplete(DestoryProcess);
	}

	private string heroineNameReplacer(string serif){
		// Replaces the first-name and surname placeholders in the line with the names held by
		// mDialogueHelper.
		return serif.Replace("＊名前＊", Dialogue.mDialogueHelper.FirstName).Replace("＊苗字＊", Dialogue.mDialogueHelper.LastName);
	}

	private string secondSerifColorChanger(string serif){
		return regex.Replace(serif, "<color=\"#1E3A2B\">");
	}
}
