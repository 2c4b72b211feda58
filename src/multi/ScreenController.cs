/*
 * Base for screens that fade a CanvasGroup with DOTween and pass the fade on to child UIImage and
 * EasingUIImage objects. FadeIn runs its hook, starts the child fades and tweens alpha to 1. On
 * completion it enables interaction and calls OnFadeInAfter on the children. FadeOut notifies the
 * children, starts their fades, tweens alpha to 0 and then disables interaction. Subclasses
 * override the Init overloads, Display and the hooks.
 */
using UnityEngine;
using DG.Tweening;
using UniRx;

namespace multi
{
	public abstract class ScreenController : MonoBehaviour
	{
		[SerializeField]
		protected CanvasGroup screen;

		[SerializeField]
		protected UIImage[] uiObject;

		[SerializeField]
		protected EasingUIImage[] easingObject;

		[SerializeField]
		protected float fadeInTime = 0.25f;

		[SerializeField]
		protected float fadeOutTime = 0.25f;

		protected virtual void Awake ()
		{
			// Any serialized value is replaced by this object's own CanvasGroup.
			screen = GetComponent<CanvasGroup> ();
		}

		public virtual void Init ()
		{
		}

		public virtual ScreenController Init (int id)
		{
			return this;
		}

		public virtual void Init (api.PartyListAPI.PartyList partyList)
		{
		}

		public virtual void Display ()
		{
		}

		public virtual void NonDisplay ()
		{
		}

		public void FadeIn ()
		{
			onFadeInBefore ();
			for (int i = 0; i < easingObject.Length; i++) {
				easingObject [i].FadeIn ();
			}
			for (int i = 0; i < uiObject.Length; i++) {
				uiObject [i].FadeIn ();
			}

			// Interaction is not enabled until the tween completes, so a screen faded out before
			// stays non-interactive while it fades in.
			screen.DOFade (1f, fadeInTime)
				.OnComplete (() => {
					Debug.Log ("FadeIn");
					onFadeInComplete (true);
					for (int i = 0; i < uiObject.Length; i++) {
						uiObject [i].OnFadeInAfter ();
					}
					for (int i = 0; i < easingObject.Length; i++) {
						easingObject [i].OnFadeInAfter ();
					}
				});
		}

		public void FadeOut ()
		{
			onFadeOutBefore ();
			for (int i = 0; i < easingObject.Length; i++) {
				easingObject [i].FadeOut ();
			}
			for (int i = 0; i < uiObject.Length; i++) {
				uiObject [i].FadeOut ();
			}
			// Interaction stays as it was until the fade-out completes, so the screen can still
			// take input while it fades.
			screen.DOFade (0f, fadeOutTime)
				.OnComplete (() => {
					onFadeOutComplete (false);
				});
		}

		/// <summary>
		/// Only easingObject children are deleted here; uiObject children are not.
		/// </summary>
		public virtual void Delete ()
		{
			for (int i = 0; i < easingObject.Length; i++) {
				easingObject [i].Delete ();
			}
		}

		protected virtual void onFadeInBefore ()
		{
		}

		protected virtual void onFadeInComplete (bool display)
		{
			screen.interactable = display;
			screen.blocksRaycasts = display;
		}

		protected virtual void onFadeOutBefore ()
		{
			for (int i = 0; i < uiObject.Length; i++) {
				uiObject [i].OnFadeOutBefore ();
			}
			for (int i = 0; i < easingObject.Length; i++) {
				easingObject [i].OnFadeOutBefore ();
			}
		}

		protected virtual void onFadeOutComplete (bool display)
		{
			screen.interactable = display;
			screen.blocksRaycasts = display;
		}

		protected virtual void Interval ()
		{
			// Timer with one due time emits 0 once after 50 ms, so alpha becomes 0; AddTo ties the
			// subscription to this component.
			Observable.Timer (System.TimeSpan.FromMilliseconds (50)).Subscribe (l => {
				screen.alpha = l / 200f;
			}).AddTo (this);
		}
	}
}
