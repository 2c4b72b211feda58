/*
 * UIImage-based button with a sprite table. ChangeBtnImg shows btnImg[flag], and ResetTransform
 * tweens the scale back to 1 and restores btnImg[0]. InitBtn subscribes a callback to the button's
 * click. The SelectType overload is empty here and is overridden by subclasses such as SortBtn.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;

namespace multi
{
	public class SelectButtonObj : UIImage
	{
		[SerializeField]
		protected Sprite[] btnImg;

		[SerializeField]
		protected Button button;

		public delegate void Decision ();

		public delegate void SelectType (int type);

		protected override void Awake ()
		{
			base.Awake ();
		}

		/// <summary>
		/// Sets the disabled colour instead of fading, and does not call the base FadeIn.
		/// </summary>
		public override void FadeIn ()
		{
			ColorBlock temp = button.colors;
			temp.disabledColor = defalutColor;
			button.colors = temp;
			Debug.Log ("UI Btnのフェードイン");
		}

		public void ResetTransform (float t = 0.1f)
		{
			// The two-argument Vector3 has z 0, so the z scale is tweened to 0.
			image.rectTransform.DOScale (new Vector3 (1f, 1f), t);
			image.sprite = btnImg [0];
		}

		public void ChangeBtnImg (int flag)
		{
			// Looks the Image up lazily in case it has not been assigned yet.
			if (image == null) {
				image = GetComponent<Image> ();
			}
			// flag must be a valid index into btnImg; callers pass 0 or 1.
			image.sprite = btnImg [flag];
		}

		public void InitBtn (Decision decison)
		{
			if (image == null) {
				image = GetComponent<Image> ();
			}
			button.onClick.AsObservable ().Subscribe (_ => {
				Debug.Log ("Detail");
				decison ();
			});
		}

		public virtual void InitBtn (SelectType selectType)
		{
		}
	}
}
