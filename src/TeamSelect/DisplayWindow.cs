/*
 * Shows a team as one leader panel and several normal character panels, which Init fills from card
 * ids. Closing first waits for the base WindowClose coroutine (close sound, animation, curtain)
 * and then deletes the panels. FadeOut deletes them at once.
 */
using multi;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace TeamSelect
{
	public class DisplayWindow : EasingWindow
	{
		[SerializeField]
		private CharaDetail leaderCharaDetail;

		[SerializeField]
		private CharaDetail[] normalCharaDetail;

		[SerializeField]
		private SelectButtonObj closeBtn;

		protected override void Awake()
		{
			base.Awake();
			this.audiosource = base.GetComponent<AudioSource>();
		}

		private void Start()
		{
			this.closeBtn.InitBtn(new SelectButtonObj.Decision(this.CloseWindow));
		}

		/// <summary>
		/// _value[0] is the leader's card id, and each later id at index i fills
		/// normalCharaDetail[i - 1]. _value may therefore hold at most one more id than that array.
		/// </summary>
		public void Init(int[] _value)
		{
			this.leaderCharaDetail.Init(SingletonMonoBehaviour<TeamListAPIManager>.Instance.Card(_value[0]), true);
			this.leaderCharaDetail.Init(SingletonMonoBehaviour<TeamListAPIManager>.Instance.Card(_value[0]), false);
			for (int i = 1; i < _value.Length; i++)
			{
				this.normalCharaDetail[i - 1].Init(SingletonMonoBehaviour<TeamListAPIManager>.Instance.Card(_value[i]), false);
			}
		}

		public void CloseWindow()
		{
			base.StartCoroutine(this.closeProcess());
		}

		private IEnumerator closeProcess()
		{
			yield return base.StartCoroutine(this.WindowClose());
			this.leaderCharaDetail.Delete();
			for (int i = 0; i < this.normalCharaDetail.Length; i++)
			{
				this.normalCharaDetail[i].Delete();
			}
			yield break;
		}

		public override void FadeOut()
		{
			Debug.Log("DisplayWindowFadeOut");
			this.leaderCharaDetail.Delete();
			for (int i = 0; i < this.normalCharaDetail.Length; i++)
			{
				this.normalCharaDetail[i].Delete();
			}
		}
	}
}
