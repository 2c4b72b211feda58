/*
 * Popup selection window built on EasingWindow. Opening waits 0.2 s, plays the window animation,
 * shows the curtain, enables raycasts on active buttons and then accepts taps one frame later.
 * Choosing an affiliation or sort switches the matching button's image and turns raycasts off on
 * every active button. The window closes when a press that starts on the curtain collider is
 * released without the ray leaving it.
 */
using UnityEngine;
using System.Collections;
using torretroLib;
using multi;

namespace TeamSelect
{
	public class SelectWindow : EasingWindow
	{
		public SelectButtonObj[] selectBtn;

		protected override void Awake ()
		{
			base.Awake ();
		}

		public override IEnumerator WindowOpen ()
		{
			yield return new WaitForSeconds (0.2f);
			window.WindowOpenAnimation ();
			curtain.SetActive (true);
			yield return StartCoroutine (fadeInWindow ());
		}

		private IEnumerator fadeInWindow ()
		{
			for (int i = 0; i < selectBtn.Length; i++) {
				if (selectBtn [i].gameObject.activeSelf) {
					selectBtn [i].RaycastTarget (true);
				}
			}
			// touchEvent is set only after the frame ends, so a mouse press in the opening frame
			// cannot start a curtain drag.
			yield return new WaitForEndOfFrame ();
			touchEvent = true;
		}

		public void ChangeAffilication (int type)
		{
			Debug.Log ("所属 : " + type);
			for (int i = 0; i < selectBtn.Length; i++) {
				if (selectBtn [i].gameObject.activeSelf) {
					// Every active button must be an AffiliationBtn or the cast throws
					// InvalidCastException; ChangeSort has the same rule for SortBtn.
					var temp = (AffiliationBtn)selectBtn [i];
					// 1 for the matching button selects btnImg[1]; all others get btnImg[0].
					var flag = type == (int)temp.curtype ? 1 : 0;
					selectBtn [i].ChangeBtnImg (flag);
					selectBtn [i].RaycastTarget (false);
				}
			}
		}

		public void ChangeSort (int type)
		{
			Debug.Log ("ソートタイプ : " + type);
			for (int i = 0; i < selectBtn.Length; i++) {
				if (selectBtn [i].gameObject.activeSelf) {
					var temp = (SortBtn)selectBtn [i];
					var flag = type == (int)temp.curType ? 1 : 0;
					selectBtn [i].ChangeBtnImg (flag);
					selectBtn [i].RaycastTarget (false);
				}
			}
		}

		private bool drag;
		private bool touchEvent;

		private void Update ()
		{
			if (!drag) {
				if (Input.GetMouseButtonDown (0)) {
					if (touchEvent) {
						Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
						RaycastHit hit;
						// Physics.Raycast tests 3D colliders, so the curtain needs a Collider to
						// be hit.
						if (Physics.Raycast (ray, out hit)) {
							Debug.Log ("ColliderName : " + hit.collider.gameObject.name);
							if (hit.collider.gameObject == curtain) {
								drag = true;
							}
						}
					}
				}
			}
			if (drag) {
				if (Input.GetMouseButtonUp (0)) {
					Debug.Log ("離された");
					drag = false;
					// Clearing touchEvent blocks new drags until fadeInWindow runs again.
					touchEvent = false;
					StartCoroutine (WindowClose ());
				} else {
					Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
					RaycastHit hit;
					if (Physics.Raycast (ray, out hit)) {
						// Moving onto another collider cancels the drag; a ray that hits nothing
						// keeps it.
						if (hit.collider.gameObject != curtain) {
							Debug.Log ("対象外のオブジェクト");
							drag = false;
						}
					}
				}
			}
		}
	}
}
