/*
 * A gimmick that vanishes on its first hit. Match, power and gimmick damage all call getDamage,
 * which spawns a hit particle every time. Only on the first call does it set dead and run
 * DeleteCloud. SkillDelete calls DeleteCloud directly, without checking dead.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class Feather : Gimmick
	{
		public override void InitProcessInside (Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
		{
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator (7);
			PieceManager.action.LoadParticle (15);
		}

		public override void SkillDelete ()
		{
			Hp = 0;
			DeleteCloud ();
		}



		public override void PowerDamage (GameScene.Manager.PieceManager.PieceState powerState)
		{
			getDamage();
		}

		public override void Damage (int matchX, int matchY)
		{
			getDamage ();
		}

		public override void GimmickDamage (Piece gim = null)
		{
			getDamage ();
		}

		public void getDamage()
		{
			Hp -= 1;

			PieceManager.action.InstantiateParticle (Position, 125, -5);

			// Because of the dead flag, later hits only show the particle, so DeleteCloud and its
			// sound run once.
			if (dead) {
				return;
			}
			dead = true;
			DeleteCloud();
		}

		private void DeleteCloud()
		{
			Hp = 0;
			PlaySound (0, 0);
			Container.ScaleAndDestroy(false, false);
		}
	}
}
