/*
 * Fills a card's level panel with heart and gauge fill ratios and the current/max level and exp
 * text.
 */
using api;
using torretroLib;
using multi;
using UnityEngine;
using UnityEngine.UI;

namespace TeamSelect
{
	public class LevelDetail : UIImage
	{
		[SerializeField]
		private Image heartImg;

		[SerializeField]
		private Text levelCur;

		[SerializeField]
		private Text levelMax;

		[SerializeField]
		private Image gauge;

		[SerializeField]
		private Text gaugeLevel;

		protected override void Awake()
		{
			base.Awake();
		}

		public void Init(PartyListAPI.CardList card)
		{
			// Both fills are ratios. Level 3 of 10 gives 0.3, and exp 50 of expNext 200 gives 0.25
			// with the text "50/200".
			this.heartImg.fillAmount = (float)card.level / (float)card.levelMax;
			this.gauge.fillAmount = (float)card.exp / (float)card.expNext;
			this.gaugeLevel.text = card.exp.ToString() + "/" + card.expNext.ToString();
			this.levelCur.text = card.level.ToString();
			this.levelMax.text = card.levelMax.ToString();
		}

		public override void Delete()
		{
		}
	}
}
