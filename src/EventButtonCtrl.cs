/*
 * Controls the event buttons on the map and slides the map button panel in and out.
 * SetEventButtons hides everything, including itself, on non-event maps. Otherwise it shows the
 * ranking buttons from isRanking, the achievement button from isAchieve, the scenario button when
 * characterId is non-zero and the points panel when eventCurrency is non-empty. It must run before
 * SwitchButtonDisplay, because it fetches the raycaster that the slide turns off.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx.Triggers;

public class EventButtonCtrl : MonoBehaviour {

	/// <summary>
	/// Anchored X positions of MapButtons when hidden and when shown.
	/// </summary>
	private const float hidePosX = 208f;
	private const float showPosX = 0f;

	public Image curtain;

	/// <summary>
	/// isRanking and isAchieve have to be set in code before SetEventButtons, since they are not
	/// serialized.
	/// </summary>
	[System.NonSerialized]
	public bool isRanking;
	[System.NonSerialized]
	public bool isAchieve;

	public GameObject rankingButton;
	public GameObject rankingBonusButton;
	public GameObject achieveButton;
	public GameObject scenarioButton;

	public GameObject eventPointPanel;

	[Header("切り替え系")]
	public Sprite[] SwitchButtonSprite;
	public Image SwitchButton;
	public RectTransform MapButtons;

	private GraphicRaycaster buttonRaycaster;
	private bool isMoving;
	private bool isDisplay = true;

	void Awake(){
		
	}

	public void SetEventButtons(bool isEvent){

		//イベントではない場合は早期終了
		if (!isEvent) {
			rankingButton.SetActive (false);
			rankingBonusButton.SetActive (false);
			achieveButton.SetActive (false);
			eventPointPanel.SetActive (false);
			scenarioButton.SetActive (false);

			this.gameObject.SetActive (false);
			return;
		}

		MapCreator.MapData map = MapSceneManager.manager.mapCreator.Map;

		rankingButton.SetActive (isRanking ? true : false);
		rankingBonusButton.SetActive (isRanking ? true : false);
		achieveButton.SetActive (isAchieve ? true : false);
		scenarioButton.SetActive (map.characterId == 0 ? false : true);

		//ポイントがある場合はポイントを表示
		if (!string.IsNullOrEmpty (map.eventCurrency)) {
			eventPointPanel.SetActive (true);
		} else {
			eventPointPanel.SetActive (false);
		}

		buttonRaycaster = MapButtons.GetComponent<GraphicRaycaster> ();

		//ボタン初期化
		isDisplay = true;
		isMoving = false;
	}

	//ボタン表示非表示切り替え
	public void SwitchButtonDisplay(){
		if (isMoving) {
			return;
		}
		isMoving = true;

		isDisplay = !isDisplay;
		// Sprite index 1 is used while the buttons are hidden, and 0 while they are shown.
		SwitchButton.sprite = !isDisplay ? SwitchButtonSprite [1] : SwitchButtonSprite [0];

		//タップ防止
		buttonRaycaster.enabled = false;

		//移動
		MapButtons.DOAnchorPosX (!isDisplay ? hidePosX : showPosX, 0.5f).SetEase (Ease.OutCirc).OnComplete (() => {
			//タップ防止解除
			isMoving = false;
			buttonRaycaster.enabled = true;

		});

	}

}
