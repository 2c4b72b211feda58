/*
 * Builds the stage's goal panel from StageManager data; Awake publishes the component through the
 * static instance. SetTargetWindow hides every template and panel element, then fills one of three
 * layouts. Evidence stages show a single fixed sprite. Stages with piece targets clone TargetObj
 * once per target and fill the icon and count children of the layout chosen by the target count.
 * Stages with no targets show a score goal. Each count Text is registered with the targetNumber
 * component under its piece id for later updates.
 */
using UnityEngine;
using UnityEngine.UI;
using GameScene;
using GameScene.Manager;
using GameScene.Object;
using SimpleJSON;

public class TargetWindow : MonoBehaviour{
	/// <summary>
	/// Assigned in Awake, so if several TargetWindows exist the last one to wake is kept.
	/// </summary>
	public static TargetWindow	instance;

	public Sprite	EviSprite;

	public Transform	TargetParent;//ターゲット達の親
	public GameObject	TargetObj;   //ターゲットプレファブ

	public GameObject	ScoreObj;    //スコアターゲットプレファブ

	[Header("puzzleTargetObj")]
	public Transform[]  targetIcon;    //最大4つまでのターゲット数
	public GameObject[] targetBGImg;   //ターゲット数に応じたパネル背景
	public GameObject[] targetNumBGImg;//各画像の数に応じたパネル背景
	public Transform[]  targetNumParent;//各ターゲット数の親オブジェクト

	JSONNode cardData;//メニューで指定されているカード情報

	[System.NonSerialized]
	public Transform[] targetBG;

	private void Awake(){
		instance = this;
	}

	void Start () {
	}

	//ターゲットウィンドウ初期化
	private void Init(){
		TargetObj.SetActive(false);
		ScoreObj.SetActive(false);

		//アイコン
		foreach(Transform icon in targetIcon){
			icon.gameObject.SetActive(false);
		}
		//背景
		foreach(GameObject bg in targetBGImg){
			bg.SetActive(false);
		}
		//各数背景
		foreach(GameObject numbg in targetNumBGImg){
			numbg.SetActive(false);
		}
		//各数親
		foreach(Transform bgp in targetNumParent){
			bgp.gameObject.SetActive(false);
		}

	}


	//ターゲットウィンドウのセットタイプ
	public void SetTargetWindow(StageManager.StageType type){
		// Resetting first means a repeated call starts with every panel element hidden.
		Init ();
		//エビデンスの場合
		if (type == StageManager.StageType.evi) {//エビデンス
			setEviTargetPanel();
			return;
		}

		// Layout index is the count minus one: with 2 targets, targetBGImg[1], targetNumBGImg[1],
		// targetIcon[1] and targetNumParent[1] are used.
		int target_cnt = StageManager.targetCnt;
		if(target_cnt > 0){

			//アイコン数の透明画像のアクティブ変更
			Transform ironbg;
			if(target_cnt == 1) {
				targetBGImg[0].SetActive (true);
				targetNumBGImg[0].SetActive (true);
				ironbg = targetBGImg[0].transform;
			} else if(target_cnt == 2) {
				targetBGImg[1].SetActive (true);
				targetNumBGImg[1].SetActive (true);
				ironbg = targetBGImg[1].transform;
			} else if(target_cnt == 3) {
				targetBGImg[2].SetActive (true);
				targetNumBGImg[2].SetActive (true);
				ironbg = targetBGImg[2].transform;
			} else ironbg = null;

			//変わりうる背景アイコン
			Transform target_icon = targetIcon[target_cnt-1];
			Transform target_num_parent = targetNumParent[target_cnt-1];

			targetBG = new Transform[target_cnt];

			target_icon.gameObject.SetActive(true);
			target_num_parent.gameObject.SetActive(true);

			StageManager.target[] Target = StageManager.Target;

			for(int i=0; i<target_cnt; i++){
				// TargetObj stays hidden as a template; each clone is shown under TargetParent.
				GameObject clone = (GameObject)Instantiate(TargetObj);
				clone.transform.SetParent(TargetParent,false);
				clone.SetActive(true);

				Sprite targetImg = loadTargetImg(Target[ i ].type, Target[ i ].id, Target[ i ].state);

				clone.transform.FindChild("TargetImg").GetComponent<Image>().sprite = targetImg;

				// Uses the i-th child of the chosen icon and count groups, so each group needs at
				// least target_cnt children.
				setPuzzleTargetPanel_Icon(i, Target[ i ].count, targetImg, Target[ i ].id, target_icon, target_num_parent);
			}

			//必要な背景アイコン
			int j = 0;
			// Replaces the icon transforms stored in targetBG with the background panel's
			// children, in child order.
			foreach(Transform bg in ironbg){
				targetBG[j] = bg;
				j++;
			}
		}else{
			//パズルターゲットの表示数 現パズルはアイコン3つ+スコア一つ
			int targetScore = StageManager.TargetScore;
			// A score goal is shown on ScoreObj and in slot 3 of the count and icon arrays, so
			// those arrays need four entries.
			ScoreObj.transform.FindChild("Score").GetComponent<Text>().text = "Score: "+targetScore.ToString ();
			setPuzzleTargetPanel_Score(targetScore);
			ScoreObj.SetActive(true);
		}
	}


	/// <summary>
	/// Uses the layout for the current StageManager.targetCnt; n must be below its child count.
	/// </summary>
	public void SetTargetSprite(int n, Sprite img){
		Transform targetIconP0  = targetIcon[StageManager.targetCnt - 1];
		Transform underTargetIcon = targetIconP0.transform.GetChild(n);
		underTargetIcon.GetComponent<Image>().sprite = img;
	}

	//エビデンス
	private void setEviTargetPanel(){
		// Evidence uses slot 0 and its child named icon; no count text is shown or registered.
		GameObject clone = (GameObject)Instantiate( TargetObj );
		clone.transform.SetParent(TargetParent, false);
		clone.transform.FindChild("TargetImg").GetComponent<Image>().sprite = EviSprite;
		clone.SetActive( true );

		targetIcon[0].gameObject.SetActive(true);

		targetIcon[0].FindChild("icon").GetComponent<Image>().sprite = EviSprite;
		targetBGImg[0].SetActive(true);
	}

	//パズルターゲットパネルセットスコア
	private void setPuzzleTargetPanel_Score(int val){
		targetBGImg[0].SetActive(true);
		targetNumBGImg[3].SetActive(true);
		targetNumParent[3].gameObject.SetActive(true);

		targetNumParent[3].FindChild("num").GetComponent<Text>().text = val.ToString();
		targetIcon[3].gameObject.SetActive(true);
	}
	//パズルターゲットパネルセットアイコン
	private void setPuzzleTargetPanel_Icon(int n, int val, Sprite img, int id, Transform targetIconP, Transform tarNumP){

		Transform underTargetIcon = targetIconP.transform.GetChild(n);
		Transform underNumPanel = tarNumP.transform.GetChild(n);

		// First value for targetBG[n]; the background loop after the target loop overwrites it.
		targetBG[n] = underTargetIcon.transform;

		underTargetIcon.GetComponent<Image>().sprite = img;
		underNumPanel.GetComponent<Text>().text = val.ToString ();

		// Dictionary.Add in targetNumber throws if two targets share an id.
		GetComponent<targetNumber>().SetTargetNumberRender(id, underNumPanel.GetComponent<Text>());
	}


	//ターゲットイメージロード
	private Sprite loadTargetImg(int type, int id, int state){

		Sprite targetImg = null;
		// For id -1 the method returns null without looking up any piece data.
		if (id == -1) {
			return targetImg;
		}
		//新しくピースアイコンをロード
		targetImg = PieceFactroy.GetSprite( PieceDataManager.GetPieceData( id ).SystemName );

		//==================
		//ビリヤード玉対応
		if( id == 222) {
			int billardCount = 1;
			for( int i = 0; i < 81; ++i ) {
				Piece piece = PieceManager.PieceMap[ i ];
				if( piece && piece.state == PieceManager.PieceState.biliardo_ball ) {
					billardCount += 1;
				}
			}
			targetImg = PieceFactroy.GetSprite( "ball"+ ( billardCount-1 ).ToString() );
		}
		//==================
		if (targetImg == null) {
			Debug.Log("Failed Loading PieceImg: "+piecePath(id));
			targetImg = Resources.Load<Sprite>(piecePath( id ));
		}
		return targetImg;
	}
	string piecePath(int id){
		string t = null;
		switch (id) {
			case 1:  t = "piece/blockAoyama";  break;
			case 2:  t = "piece/blockImaoji";  break;
			case 3:  t = "piece/blockNatsume";  break;
			case 4:  t = "piece/blockSeki";  break;
			case 5:  t = "piece/blockWatabe";  break;
			case 6:  t = "piece/blockYui";  break;
		}
		return t;
	}
}
