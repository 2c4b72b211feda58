/*
 * An image button that plays a squash-and-stretch scale animation on click before running its
 * registered handler. On fade it slides in or out by the inherited Initial offset. init takes the
 * Button, and Decision and ValidBtnAction also call init if they run before Awake.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;

namespace multi
{
	public class EasingUIBtn : EasingUIImage
	{
		public delegate void OnClick();

		private Button button;

		private Vector3 pressedState;

		private Vector3 strechedState;

		private Vector3 normalState;

		[SerializeField]
		private float RegulateSize = 1f;

		[SerializeField]
		private bool isAnimation = true;

		protected override void Awake()
		{
			base.Awake();
			this.init();
		}

		private void init()
		{
			this.button = base.GetComponent<Button>();
			this.InitEasingState();
		}

		private void InitEasingState()
		{
			DOTween.Init(null, null, null);
			this.normalState = base.GetComponent<RectTransform>().localScale;
			// With RegulateSize 1, the pressed scale is (1.15, 0.8, 1) and the stretched scale is
			// (0.95, 1.2, 1). The normal scale is whatever the scale was at init time.
			this.pressedState = new Vector3(1f + 0.15f * this.RegulateSize, 1f - 0.2f * this.RegulateSize, 1f);
			this.strechedState = new Vector3(0.95f, 1f + 0.2f * this.RegulateSize, 1f);
		}

		private void buttonAnimation()
		{
			// Join makes all three scale tweens start together. Their lengths are 0.3, 0.8 and 1.2
			// times Duraction, which is 0.06, 0.16 and 0.24 seconds at Duraction 0.2.
			Sequence sequence = DOTween.Sequence();
			sequence.Append(this.trans.DOScale(this.pressedState, this.Duraction * 0.3f).SetEase(Ease.OutCirc));
			sequence.Join(base.transform.DOScale(this.strechedState, this.Duraction * 0.8f).SetEase(Ease.OutCirc));
			sequence.Join(base.transform.DOScale(this.normalState, this.Duraction * 1.2f).SetEase(Ease.OutElastic));
		}

		public EasingUIBtn InitBtn(string name, FileMoveWatcher.FileType type = FileMoveWatcher.FileType.none)
		{
			this.GetImage(name, type);
			return this;
		}

		public override void Delete()
		{
			base.Delete();
		}

		public override void FadeIn()
		{
			ColorBlock colors = this.button.colors;
			// The disabled colour is set to the default colour, so a non-interactable button keeps
			// its normal look.
			colors.disabledColor = this.defalutColor;
			this.button.colors = colors;
			Debug.Log("Easing UI Button");
			this.EasingOutExpo(true);
		}

		public override void FadeOut()
		{
			this.image.raycastTarget = false;
			this.EasingOutExpo(false);
		}

		public void ButtonInteractable(bool flag)
		{
			this.button.interactable = flag;
		}

		public void Decision(OnClick onClick)
		{
			if (null == this.button)
			{
				this.init();
			}
			// Each call adds a subscription, so registering twice runs the handler twice per
			// click.
			this.button.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				if (this.isAnimation)
				{
					this.buttonAnimation();
				}
				onClick();
			});
		}

		public void ValidBtnAction(OnClick onClick, bool valied = true)
		{
			if (!valied)
			{
				return;
			}
			if (null == this.button)
			{
				this.init();
			}
			this.button.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				if (this.isAnimation)
				{
					this.buttonAnimation();
				}
				onClick();
			});
		}
	}
}
