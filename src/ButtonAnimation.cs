/*
 * Gives a UI element press feedback by tweening its scale to 90% on pointer down and back on
 * pointer up, and raises Event on click. realDisable blocks everything. isDisable, set together
 * with a gray tint by ButtonDisable, blocks only the click event, and so does EventOnClick.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;


/// <summary> 押した時に縮むボタン
/// 離すと元の大きさに戻り、クリックでEventを呼ぶ
/// </summary>
public class ButtonAnimation : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	public UnityEvent Event = new UnityEvent();//クリックした時のイベント

	public bool EventOnClick = true;//falseの間はクリックしてもEventを呼ばない

	public bool realDisable;//trueの間は押した時の演出もしない

	private bool isDisable;//ButtonDisable中(灰色で、Eventは呼ばない)

	private Vector3 defaultScale = Vector3.one;

	private Color grayColor = new Color(0.5f, 0.5f, 0.5f, 1f);

	private void Awake()
	{
		// Captures the scale set in the scene, so press and release tween relative to it: a scale
		// of 2 shrinks to 1.8 on press.
		defaultScale = transform.localScale;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (realDisable) return;
		// Kills any running scale tween first, so a quick press and release doesn't leave two
		// tweens fighting over the scale.
		transform.DOKill();
		transform.DOScale(defaultScale * 0.9f, 0.1f).SetEase(Ease.OutCirc);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (realDisable) return;
		transform.DOKill();
		transform.DOScale(defaultScale, 0.1f).SetEase(Ease.OutCirc);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (realDisable || isDisable || !EventOnClick) return;
		Event.Invoke();
	}

	/// <summary> ボタン有効(元の色に戻す)
	/// 
	/// </summary>
	public void ButtonEnabled()
	{
		isDisable = false;
		SetColor(Color.white);
	}

	/// <summary> ボタン無効(灰色にしてEventを呼ばない)
	/// 
	/// </summary>
	public void ButtonDisable()
	{
		isDisable = true;
		GrayColor();
	}

	/// <summary> 見た目だけ灰色にする
	/// 
	/// </summary>
	public void GrayColor()
	{
		SetColor(grayColor);
	}

	void SetColor(Color color)
	{
		foreach (Image image in GetComponentsInChildren<Image>())
		{
			// Each image keeps its own alpha and only the RGB tint changes, so a half-transparent
			// child stays half-transparent when grayed.
			color.a = image.color.a;
			image.color = color;
		}
	}
}
