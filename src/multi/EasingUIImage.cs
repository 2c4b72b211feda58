/*
 * A UIImage base for tweened effects. It slides by a relative Initial offset to fade in and out,
 * eases to a position over update frames, and grows or shrinks while tweening its colour. Awake
 * caches the RectTransform and its starting position. Both Scale_AlphaTrans overloads call the
 * virtual OnComplete hook first and then the caller's callback with the isStart flag.
 */
using DG.Tweening;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace multi
{
	public class EasingUIImage : UIImage
	{
		public delegate void Complete(bool isStart);

		public float Duraction = 0.2f;

		public Vector3 Initial;

		protected RectTransform trans;

		protected Vector2 prePos;

		protected override void Awake()
		{
			base.Awake();
			DOTween.Init(null, null, null);
			this.trans = base.GetComponent<RectTransform>();
			this.prePos = this.trans.localPosition;
		}

		public EasingUIImage Init(string name)
		{
			this.GetImage(name, FileMoveWatcher.FileType.none);
			return this;
		}

		protected void EasingOutExpo(bool fadeIn)
		{
			if (fadeIn)
			{
				// The move is relative, so fading in by +Initial and then out by -Initial returns
				// the image to its starting position.
				this.trans.DOLocalMove(this.Initial, this.Duraction, false).SetRelative();
			}
			else
			{
				this.trans.DOLocalMove(-this.Initial, this.Duraction, false).SetRelative();
			}
		}

		protected void EaseInOutExpo(Vector2 initial)
		{
			ObservableTween.EaseInOutExpo(this.UpdateAsObservable(), this.trans.localPosition, initial, this.Duraction).Subscribe(delegate(Vector3 pos)
			{
				Debug.Log("Pos : " + pos.x);
				this.trans.localPosition = pos;
			});
		}

		protected IObservable<AssetBundle> DLImage(string name)
		{
			return ObservableWWW.GetWWW(string.Empty, null, null).Timeout(TimeSpan.FromSeconds(3.0)).Select(delegate(WWW www)
			{
				return AssetBundle.LoadFromMemory(www.bytes);
			});
		}

		public override void FadeIn()
		{
			this.EasingOutExpo(true);
		}

		public override void FadeOut()
		{
			this.EasingOutExpo(false);
		}

		public void Scale_AlphaTrans(Complete onComplete, bool isStart, float time = 3f)
		{
			// Growing ends at scale one with the default colour, and shrinking ends at zero with
			// the transparent colour. The colour tween starts with the scale tween and runs for
			// the same time.
			Vector3 endValue = (!isStart) ? Vector3.zero : Vector3.one;
			Color col = (!isStart) ? this.permation : this.defalutColor;
			this.trans.DOScale(endValue, time).OnStart(delegate
			{
				DOTween.To(() => this.image.color, delegate(Color color)
				{
					this.image.color = color;
				}, col, time);
			}).OnUpdate(delegate
			{
			}).OnComplete(delegate
			{
				this.OnComplete();
				onComplete(isStart);
			});
		}

		/// <summary>
		/// Works like the other overload, but scales to vec whatever isStart is, for example 1.5
		/// for the enlarged card.
		/// </summary>
		public void Scale_AlphaTrans(Complete onComplete, bool isStart, Vector3 vec, float time = 3f)
		{
			Color col = (!isStart) ? this.permation : this.defalutColor;
			this.trans.DOScale(vec, time).OnStart(delegate
			{
				DOTween.To(() => this.image.color, delegate(Color color)
				{
					this.image.color = color;
				}, col, time);
			}).OnUpdate(delegate
			{
			}).OnComplete(delegate
			{
				this.OnComplete();
				onComplete(isStart);
			});
		}

		public virtual void OnComplete()
		{
		}

		public virtual void Interactable(bool Interactable = false)
		{
		}
	}
}
