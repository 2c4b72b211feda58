/*
 * Opens and closes a window by tweening its scale between 0.5 and 1 together with a CanvasGroup's
 * alpha. Every entry point first kills any running tweens, so a close started mid-open continues
 * from the current values.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;


/// <summary> ウィンドウの開閉アニメーション
/// 開く時は縮小・透明の状態から拡大・フェードインし、閉じる時はその逆を行って非表示にする
/// </summary>
public class WindowAnimation : MonoBehaviour
{
	public UnityEvent closeFinish = new UnityEvent();//閉じるアニメーションが終わった時のイベント

	[SerializeField] float openTime = 0.15f;//開くアニメーションの時間
	[SerializeField] float closeTime = 0.2f;//閉じるアニメーションの時間

	const float minScale = 0.5f;

	CanvasGroup canvasGroup;

	/// <summary> 開く前の状態(縮小・透明)に戻す
	/// 
	/// </summary>
	public void Init()
	{
		StopAnimation();
		transform.localScale = Vector3.one * minScale;
		// Calling Init right before WindowOpenAnimation, as InfoWindow does, makes the open start
		// from the small transparent state instead of the current one.
		canvasGroup.alpha = 0f;
	}

	/// <summary> ウィンドウを表示して開くアニメーションを行う
	/// 
	/// </summary>
	public void WindowOpenAnimation()
	{
		StopAnimation();
		gameObject.SetActive(true);
		canvasGroup.interactable = true;//開いたウィンドウは操作を受け付ける
		canvasGroup.blocksRaycasts = true;//閉じたまま置かれたウィンドウ(タップを通さない)も開いたらタップを受ける
		transform.DOScale(Vector3.one, openTime).SetEase(Ease.OutBack);
		canvasGroup.DOFade(1f, openTime);
	}

	/// <summary> 閉じるアニメーションの後、ウィンドウを非表示にしてcloseFinishを呼ぶ
	/// 
	/// </summary>
	public void WindowCloseAnimation()
	{
		StopAnimation();
		transform.DOScale(Vector3.one * minScale, closeTime).SetEase(Ease.InCubic);
		// Only the fade carries OnComplete; both tweens use closeTime, so the scale finishes at
		// the same moment.
		canvasGroup.DOFade(0f, closeTime).OnComplete(() =>
		{
			gameObject.SetActive(false);
			closeFinish.Invoke();
		});
	}

	// 途中のアニメーションを止める(Awake前に呼ばれることもあるのでCanvasGroupはここで取得する)
	void StopAnimation()
	{
		if (canvasGroup == null)
		{
			canvasGroup = GetComponent<CanvasGroup>();
			if (canvasGroup == null) canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}
		transform.DOKill();
		canvasGroup.DOKill();
	}
}
