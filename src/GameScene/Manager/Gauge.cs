using UnityEngine;
using UnityEngine.UI;

namespace GameScene.Manager
{
	/// <summary>
	/// The score gauge of the puzzle HUD. It fills up to the three-star score, which GameStart
	/// sets in FillValue; each score change refills it.
	/// </summary>
	public class Gauge : MonoBehaviour
	{
		public static Gauge scoreGage;

		public Image gaugeImage;

		private float fillValue = 1f;

		/// <summary>
		/// The score that fills the gauge; 0 or less is taken as 1 so the fill stays defined.
		/// </summary>
		public float FillValue
		{
			get { return fillValue; }
			set { fillValue = value > 0 ? value : 1f; }
		}

		void Awake()
		{
			scoreGage = this;
		}

		public void ChangeGauge(int score)
		{
			gaugeImage.fillAmount = Mathf.Clamp01(score / fillValue);
		}
	}
}
