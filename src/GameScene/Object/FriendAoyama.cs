/*
 * Handles a friend piece. Every hit lowers Hp and refreshes the boss child display, and the first
 * hit starts an attack animation. Animation event 8003 then generates one unit, returns the piece
 * to Ready and lets the next hit attack again.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class FriendAoyama : Gimmick
	{
		bool attack = false;

		public override void InitProcessInside (Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
		{
			Container.isFriend = true;
			PieceManager.action.LoadParticle (74);
			// The boss child is set up here because every hit passes Hp to it.
			bossChild.Init(this);
		}

		public override void SkillDamage ()
		{
			Damage ();
		}

		public override void SkillDamage (int num)
		{
			Damage ();
		}

		public override void PowerDamage (GameScene.Manager.PieceManager.PieceState powerState)
		{
			Damage ();
		}

		public override void GimmickDamage (Piece gim = null)
		{
			Damage ();
		}

		public override void Damage (int matchX, int matchY)
		{
			Damage ();
		}

        public override void BeginOfTurn()
        {
        }

        public override void EndOfTurn ()
		{



		}

		#region ギミックイベント : private 関数

		/// <summary>
		/// Repeated hits keep lowering Hp, but only the first starts an attack until event 8003
		/// resets the attack flag.
		/// </summary>
		private void Damage()
		{
			// Hp is never clamped or checked here, so it can fall below zero without removing the
			// piece.
			Hp -= 1;
			PlaySound (0, 0);
			bossChild.Damage (Hp);
			if (attack) {
				return;
			}
			attack = true;
			BossAnimation ();
		}

		private void Skill0(int num)
		{
			PieceManager.action.GenerateMarco (Position, new Quaternion (), 0, num);
		}
		#endregion

		private void DamageIdleReturn()
		{
			bossChild.Damage (Hp);
		}

		private void BossAnimation()
		{
			// The piece stays in Action until event 8003 sets it back to Ready.
			Situation = PieceManager.PieceSituation.Action;
			PlaySound (0, 1);
			bossChild.ChildTrigger ();
		}

		public override void AnimCallFunc (int param)
		{
			switch (param) {
			case 8003:
					// Each attack generates one unit through GenerateMarco at this position.
					Skill0(1);
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
				attack = false;
				break;
			}
		}
	}
}
