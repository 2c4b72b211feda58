/*
 * Calls SkillWait(EffectValue) on every piece whose state equals targetGimmick. BeginEffect
 * reports whether any piece matched, so it is false on a board without one.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class StartWaitGimmick : LeaderSkill
	{
		public PieceManager.PieceState targetGimmick;

		protected override void BeginAction()
		{
			BeginEffect = false;
			for (int i = 0; i < Grid.width * Grid.height; i++)
			{
				Piece piece = PieceManager.PieceMap[i];
				if (piece != null && PieceManager.PieceMap[i].state == targetGimmick)
				{
					piece.SkillWait(EffectValue);
					BeginEffect = true;
				}
			}
		}
	}
}
