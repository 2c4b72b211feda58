/*
 * A button that reports its EasingSelectWindow type through a callback when clicked, and swaps its
 * sprite by index from changeImg.
 */
using static TeamSelect.MemberScreen;
using multi;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace TeamSelect
{
	public class EasingWindowSwitchBtn : EasingUIImage
	{
		public delegate void Open(EasingSelectWindow type);

		[SerializeField]
		private Button button;

		[SerializeField]
		private Sprite[] changeImg;

		public EasingSelectWindow type;

		protected override void Awake()
		{
			base.Awake();
		}

		public void InitWindow(Open open)
		{
			// type is read when the click happens, so the callback gets the value type has at that
			// moment. Each call adds another subscription.
			this.button.onClick.AsObservable().Subscribe(delegate(Unit _)
			{
				open(this.type);
			});
		}

		public override void Init(int _value)
		{
			this.image.sprite = this.changeImg[_value];
		}

		public override void Delete()
		{
			base.Delete();
			for (int i = 0; i < this.changeImg.Length; i++)
			{
				if (null != this.changeImg[i])
				{
					this.changeImg[i] = null;
				}
			}
		}
	}
}
