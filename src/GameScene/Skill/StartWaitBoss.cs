/*
 * Calls SkillWait(EffectValue) on every boss piece on the board. BeginEffect stays false when the
 * board has no boss.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class StartWaitBoss : LeaderSkill
	{
		protected override void BeginAction()
		{
			BeginEffect = false;
			for (int i = 0; i < Grid.width * Grid.height; i++)
			{
				if (PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].isBoss)
				{
					PieceManager.PieceMap[i].SkillWait(EffectValue);
					BeginEffect = true;
				}
			}
		}
	}
}
