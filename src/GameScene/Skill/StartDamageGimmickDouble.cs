/*
 * Scans the board once in BeginAction. Each piece in targetGimmick state gets one
 * SkillDamage(Damage) call, and each piece in targetGimmick2 state gets Damage separate
 * SkillDamage() calls. BeginEffect ends true only if some piece was hit.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class StartDamageGimmickDouble : LeaderSkill
	{
		public PieceManager.PieceState targetGimmick;

		public PieceManager.PieceState targetGimmick2;

		public int Damage;

		protected override void BeginAction()
		{
            BeginEffect = false;

            for (int i = 0; i < Grid.width * Grid.height; i++)
            {
                var p = PieceManager.PieceMap[i];
                // p and piece hold the same map entry; the first check reads state, the second
                // reads State.
                Piece piece = PieceManager.PieceMap[i];
                if (p != null && p.state == targetGimmick)
                {
                    p.SkillDamage(Damage);
                    BeginEffect = true;
                }

                if (piece != null && piece.State == targetGimmick2)
                {
                    for (int j = 0; j < Damage; j++)
                    {
                        piece.SkillDamage();
                    }
                    BeginEffect = true;
                }
            }
		}
	}
}
