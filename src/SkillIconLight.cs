/*
 * Animates the child lights Light and Light(1) each time the object is enabled. They spin
 * endlessly in opposite directions, one turn per five seconds, while Light(1)'s image yoyos
 * between full and 0.4 alpha every two seconds.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SkillIconLight : MonoBehaviour {

	GameObject child;
	GameObject child2;
	Image img;

	void Awake ()
	{
		child  = transform.FindChild ("Light" ).gameObject;
		child2 = transform.FindChild ("Light(1)" ).gameObject;

		if (child2) img = child2.GetComponent<Image>();
	}

	void OnEnable ()
	{
		if (child && child2 && img) {
			// Each enable kills the old tweens, resets the lights, then starts new endless ones.
			child.transform.DOKill();
			child2.transform.DOKill();
			img.DOKill();
			child.transform.localRotation = Quaternion.identity;
			child2.transform.localRotation = Quaternion.identity;
			img.color = new Color(img.color.r, img.color.g, img.color.b, 1f);
			// FastBeyond360 with linear endless loops gives unbroken rotation.
			child.transform.DORotate( new Vector3(0f, 0f, 360f), 5.0f, RotateMode.FastBeyond360 ).SetEase(Ease.Linear).SetLoops( -1 );
			child2.transform.DORotate( new Vector3(0f, 0f, -360f), 5.0f, RotateMode.FastBeyond360 ).SetEase(Ease.Linear).SetLoops( -1 );
			img.DOFade( 0.4f, 2f).SetLoops(-1, LoopType.Yoyo);
		}
	}
}
