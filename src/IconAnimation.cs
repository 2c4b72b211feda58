/*
 * Drives the map position icon. IconAnimFinishCallBack must be called before IconAnimProcess,
 * because both branches of the coroutine end by invoking the stored callback. When the map data
 * asks for icon animation, the icon is placed over its previous stage. If requested, the scroll
 * view then moves to the latest stage's phase, the icon tweens to the latest stage, the new
 * position is saved and that stage button is clicked. Otherwise the icon is placed over the
 * current stage and the position is saved. Each placement ends in a looping vertical bob.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using torretroLib;
using multi;
using static MapCreator;
using DG.Tweening;


/// <summary>
/// アイコンアニメーション制御クラス
/// </summary>
public class IconAnimation : MonoBehaviour 
{
	[Header("位置アイコン")]
	public GameObject IconObj;

	//iconの画像情報
	public Sprite[] IconSprite;

	//アイコンの待機アニメーション
	private UnityEngine.Events.UnityEvent callback;
	/// <summary>
	/// These cached waits are reused for every yield instead of allocating a new WaitForSeconds
	/// each time.
	/// </summary>
	private WaitForSeconds oneWait = new WaitForSeconds(1.0f);
	private WaitForSeconds threeWait = new WaitForSeconds(3.5f);

	/// <summary>
	/// 完了コールバック登録
	/// </summary>
	/// <param name="action">アクション</param>
	public void IconAnimFinishCallBack(UnityEngine.Events.UnityAction action)
	{
		callback = new UnityEngine.Events.UnityEvent();
		callback.AddListener(action);
	}

	/// <summary>
	/// アイコン情報初期化
	/// </summary>
	/// <param name="isEvent">If set to <c>true</c> is event.</param>
	public void IconInit(bool isEvent)
	{
		// A large index moves the icon to the end of its parent's child list, and later UI
		// siblings draw on top.
		IconObj.transform.SetSiblingIndex(500);
		IconObj.GetComponent<Image>().sprite = IconSprite[(isEvent) ? 1 : 0];
	}

	/// <summary>
	/// アイコンアニメーション処理
	/// </summary>
	/// <returns>The anim process.</returns>
	/// <param name="mapData">Map data.</param>
	public IEnumerator IconAnimProcess(MapData mapData)
	{

		var stageData = SceneDataManager.Instance.StageData;
		var mapCreator = GetComponent<MapCreator>();

		if (mapData.IsIconAnimation)
		{
			
			//位置アニメーション
			IconObj.transform.position = new Vector3(40f, 70f, 0f) + mapCreator.GetStageObj(mapData.IconPos).transform.position;
			IconBoundAnim();

			//移動アニメーション
			if (mapData.IsMapAnimation)
			{
				//MAP移動アニメーション演出
				yield return StartCoroutine(MoveMapAnim(mapCreator.Map.GetMapPhase(mapData.LastestStage.idx)));
			}
			yield return oneWait;

			//最新ステージの位置へ移動
			DOTween.Complete(IconObj.transform);
			DOTween.Kill(IconObj.transform);
			var movePos = mapCreator.GetStageObj(mapData.LastestStage.idx).transform.position;
			float baseX = movePos.x;
			float baseY = mapCreator.GetStageObj(mapData.LastestStage.idx).transform.position.y;
			// X and Y tween separately with different durations and eases, which makes a curved
			// path. When the Y tween finishes, the bob restarts at the arrival point.
			IconObj.transform.DOMoveX(40f + baseX, 0.8f).SetEase(Ease.OutQuad);
			IconObj.transform.DOMoveY(70f + baseY, 1.3f).SetEase(Ease.InQuad).OnComplete(IconBoundAnim);
			stageData.MapIconPos = mapData.LastestStage.idx;
			SceneDataManager.Instance.SaveMapData(stageData.MapId, stageData.MapIconPos);

			yield return oneWait;
			// After another second, the latest stage is opened as if its button had been tapped.
			mapCreator.GetStageObj(mapData.LastestStage.idx).OnClicked();
			
		}
		else
		{
			//アニメーションが無い場合は現在の位置に配置
			Debug.Log("NowPos: " + mapData.IconPos);
			IconObj.transform.position = new Vector3(40f, 70f, 9f) + mapCreator.GetStageObj(mapData.IconPos).transform.position;
			IconObj.SetActive(true);
			SceneDataManager.Instance.SaveMapData(stageData.MapId, stageData.MapIconPos);
			IconBoundAnim();
		}

		//演出終了コールバック
		callback.Invoke();
	}

	/// <summary>
	/// マップ移動演出
	/// </summary>
	/// <returns>The map anim.</returns>
	/// <param name="nextPhase">Next phase.</param>
	private IEnumerator MoveMapAnim(int nextPhase)
	{
		GetComponent<MapViewAnim>().ChangeScrollViewAnim(nextPhase);
		yield return threeWait;
	}

	/// <summary>
	/// 上下移動アニメーション(常時)
	/// </summary>
	private void IconBoundAnim()
	{
		DOTween.Complete(IconObj.transform);
		DOTween.Kill(IconObj.transform);
		// The height is read after the previous tween is completed, so the Yoyo loop (-1 means
		// endless) swings between baseY and baseY + 30.
		float baseY =  IconObj.transform.position.y;
		IconObj.transform.DOMoveY(30f + baseY , 0.5f).SetEase(Ease.OutCubic).SetLoops(-1, LoopType.Yoyo);
	}

	//ステージデータと現在地を比較して
	//クリアステージであった場合
	//表示位置をクリアステージにする
	public bool setPreClearStage(StageDataManager stageData, MapCreator mapCreator)
	{
		MapStage[] stages = mapCreator.Map.Stages;
		// A stageID of 0 returns false without touching the scroll view.
		if (stageData.stageID == 0){ return false; }
		for(int i = 0; i < stages.Length; i++)
		{
			// Index 0 is skipped because the previous stage's no is needed. For example, with
			// stageID 5 and stages[3].id 6 cleared, the view scrolls to the phase of stages[2].no.
			if(i > 0 && stageData.stageID + 1 == stages[i].id && stages[i].isClear == 1)
			{
				//クリアしていたら現在地を移動
				int phase = mapCreator.Map.GetMapPhase(stages[i-1].no);
				GetComponent<MapViewAnim>().SetScrollViewPos(phase);
				return true;
			}
		}
		return false;
	}
}
