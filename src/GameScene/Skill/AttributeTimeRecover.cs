/*
 * Sets the remaining count to a multiple of one attribute's pieces, on time or evi stages only.
 * Example: num 2 with 4 matching pieces assigns 8, replacing the current MoveCount rather than
 * adding to it. On other stage types only FinishSkill runs and the launch flag is cleared.
 */
using System;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class AttributeTimeRecover :SubSkill
	{
		[SerializeField]
		private StageManager.Aff attribute;
		public AttributeTimeRecover()
		{
		}

		void Start()
		{
			PieceManager.action.LoadParticle(35);
		}

		public override void Action(int num)
		{
			if (num == 0 || NumOfAttribute(attribute) == 0)
			{
				FinishSkill();
				return;
			}
            if (StageManager.CurStageType == StageManager.StageType.time||StageManager.CurStageType== StageManager.StageType.evi)
            {
				GameManager.action.MoveCount = num * (int)NumOfAttribute(attribute);
				AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery);
				PieceManager.action.InstantiateParticle(new Vector2(-4.9f, 7.5f), 35, -5);
			}
			FinishSkill();
			SkillManager.skillMana.isSkillLaunch = false;
        }
    }
}
