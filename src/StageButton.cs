/*
 * Sets up one stage button from a MapStage: position, event sprite, stage number, earned stars and
 * bonus marker. It then loads a boss image and a drop-card icon asynchronously from asset bundles.
 * The number text and boss image are reparented under containers on
 * MapSceneManager.manager.mapCreator while keeping their world positions. Clicks go through
 * ButtonAnimation's Event to StageButtonClick, which receives the drop icon sprite only once it
 * has loaded.
 */
using LitJson;
using UnityEngine;
using torretroLib;
using UnityEngine.UI;


/// <summary>
/// マップ上のステージ成立させるボタンオブジェクト
/// </summary>
public class StageButton : MonoBehaviour 
{

	//ボタンアイコン画像
	[Header("アイコン画像")]
	public Sprite[] ButtonSprite;

	//ステージ構成オブジェクト
	[Header("ステージ構成オブジェクト")]
	public Image ButtonImage;
	public Text StageNumberText;
	public GameObject[] Stars;			//星取得
	public GameObject IsDropStage;		//ドロップステージ
	public GameObject IsBonus;			//ボーナスステージ	
	public Image BossImage;				//ボスイラスト

	private MapStage stageData;	//ステージ情報
	private bool isDrop = false;


	/// <summary>
	/// ステージボタンの初期化
	/// </summary>
	/// <param name="info"> ステージボタン </param>
	/// <param name="isEvent"> イベントステージ判別ベール </param>
	public void InitButton(MapStage info, bool isEvent,bool isEnable)
	{
		var mapCreator = MapSceneManager.manager.mapCreator;
		stageData = info;
		GetComponent<RectTransform>().localPosition = new Vector2(stageData.posX, stageData.posY);
		//イベントマップの場合は画像変更
		if(isEvent){
			ButtonImage.sprite = ButtonSprite[1];
		}
		//ステージ番号表示
		StageNumberText.text = stageData.no.ToString();
        StageNumberText.transform.SetParent(mapCreator.MapNumParent, true);

		//獲得スター枚数表示
		for(int i = 0; i < stageData.star; i++){
			// Stars 0 through star-1 are shown, so a star value of 2 lights the first two. A value
			// above Stars.Length throws an IndexOutOfRangeException.
			Stars[i].SetActive(true);
		}

		//ボーナスステージ処理
		if(stageData.is_bonus == 1){
			IsBonus.SetActive(true);
		}

		//ボス情報取得
		if (!string.IsNullOrEmpty(info.boss_name))
		{
			AssetBundleRx.LoadBundleSprite(info.boss_name, sprite => {
				BossImage.gameObject.SetActive(true);
				BossImage.sprite = sprite;
				BossImage.transform.SetParent(mapCreator.MapBossParent, true);
				// This is set after reparenting, in the boss parent's local space: a stage at
				// (100, 200) puts the boss at (115.5, 252.1).
				BossImage.rectTransform.localPosition = new Vector2(info.posX + 15.5f, info.posY + 52.1f);
			}, () => Debug.LogError("Fail to Load: " + info.boss_name), true);
		}
			
		//イベント処理登録
		var animation = this.GetComponent<ButtonAnimation>();
		// A disabled button still gets the click listener, and StageEnabled can re-enable it
		// later.
		if (!isEnable)
			animation.ButtonDisable();
		animation.Event.AddListener(OnClicked);
		this.gameObject.SetActive(true);

		//ドロップ情報取得(ボスイラスト後の情報読み込みに時間がかかるので後で)
		if (!string.IsNullOrEmpty (info.dropCard)) 
		{
			AssetBundleRx.LoadBundleSprite(info.dropCard + "_icons", sprite => {
				var trs = IsDropStage.transform.FindChild("Icon");
				// Without an Icon child the loaded sprite is discarded and isDrop stays false.
				if (trs)
				{
					trs.GetComponent<Image>().sprite = sprite;
					IsDropStage.SetActive(true);
					isDrop = true;
				}
			}, () => Debug.LogError("Fail to Load: " + info.dropCard), true);
		}
	}

	/// <summary>
	/// ステージボタンが押されたら
	/// マップシーンマネージャーに情報を送る
	/// </summary>
	public void OnClicked()
	{
		// isDrop is true only after the drop icon loaded successfully; before that, null is
		// passed.
		MapSceneManager.manager.StageButtonClick(stageData,isDrop ? IsDropStage.transform.FindChild("Icon").GetComponent<Image>().sprite : null);
	}

	/// <summary>
	/// ステージ有効演出
	/// </summary>
	public void StageEnabled()
	{
		GetComponent<ButtonAnimation>().ButtonEnabled();
	}

	/// <summary>
	/// ステージ無効演出
	/// </summary>
	public void StageDisabled()
	{
		GetComponent<ButtonAnimation>().ButtonDisable();
	}
}
