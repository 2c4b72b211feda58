/*
 * Button variant of UIImage: FadeIn sets the Button's disabled colour to opaque white, and
 * Decision runs a callback on every click through UniRx.
 */
using UniRx;
using UnityEngine.UI;
using UnityEngine;
namespace multi
{
	public class UIBtn : UIImage
	{
		protected Button btn;
		protected RectTransform trans;
		protected override void Awake()
		{
			base.Awake();
			btn = GetComponent<Button>();
		}
		public  override  void  FadeIn()
		{
			ColorBlock cColor = btn.colors;
			cColor.disabledColor = defalutColor;
			btn.colors = cColor;
			UnityEngine.Debug.Log("UI Btnのフェードイン");
		}
	
		public delegate void decision();
		
		public virtual void Decision(decision dec)
		{
		
			// Each call adds one more subscription.
			btn.onClick.AsObservable().Subscribe (_ => 
				{
					dec();
				});
		}


	}
}
