/*
 * Sets MoveCount to num times the attribute's piece count, on move stages only; num 3 with 2
 * pieces gives 6. A zero num or no matching pieces finishes at once, with no sound or particle.
 */
using System;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class AttributeTurnRecover : SubSkill
	{
		public StageManager.Aff attribute;
		public AttributeTurnRecover()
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
			if (StageManager.CurStageType == StageManager.StageType.move)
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
