/*
 * A popup window base whose open and close are coroutines that drive a WindowAnimation and a
 * curtain, with the close sound played from its AudioSource.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace multi
{
	public class EasingWindow : EasingUIImage
	{
		[SerializeField]
		protected WindowAnimation window;

		[SerializeField]
		protected GameObject curtain;

		[SerializeField]
		private Text text;

		protected AudioSource audiosource;

		[SerializeField]
		protected AudioClip winCloseSE;

		public EasingUIBtn[] easingBtn;

		protected override void Awake()
		{
			base.Awake();
			this.audiosource = base.GetComponent<AudioSource>();
		}

		public void SetText(string tex)
		{
			this.text.text = tex;
		}

		/// <summary>
		/// Opening shows the curtain first and starts the animation 0.2 s later. Closing plays the
		/// sound, animates 0.15 s later and hides the curtain last, so a caller waiting on either
		/// coroutine resumes after 0.35 s.
		/// </summary>
		public virtual IEnumerator WindowOpen()
		{
			this.curtain.SetActive(true);
			yield return new WaitForSeconds(0.2f);
			this.window.WindowOpenAnimation();
			yield return new WaitForSeconds(0.15f);
		}

		public IEnumerator WindowClose()
		{
			this.audiosource.clip = this.winCloseSE;
			this.audiosource.Play();
			yield return new WaitForSeconds(0.15f);
			this.window.WindowCloseAnimation();
			yield return new WaitForSeconds(0.2f);
			this.curtain.SetActive(false);
		}

		public override void FadeIn()
		{
		}

		public override void FadeOut()
		{
		}
	}
}
