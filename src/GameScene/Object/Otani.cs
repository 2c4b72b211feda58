/*
 * A boss that loses one HP per hit and fights back with two board skills. When no skill wait is
 * running, EndOfTurn starts MakiMove, which hops up to two times to random free cells and, on
 * every other run, plays the boss animation with skill1 set. A hit that leaves HP at a multiple of
 * 10 or at 5 plays the animation with skill0 set, if some heartBomb has 1 HP. Animation event 8003
 * then runs whichever skills are flagged, and BeginOfTurn clears both flags.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;
using UnityEngine;

namespace GameScene.Object
{
	public class Otani : Gimmick
	{
		//boss 
		private bool skill0;
		private bool skill1;
		/// <summary>
		/// Toggles on each completed MakiMove, so the skill1 animation plays on alternate runs.
		/// </summary>
		private bool bossaction;

		#region Inherited Function

		public override void InitProcessInside (Vector2 pos, PieceDataManager.PieceDataStruct data){
			Container.isBoss=true;
			PieceManager.action.LoadParticle(9);
			PieceManager.action.LoadParticle(56);
			bossChild.Init(this,true);
			bossChild.SetHp(Hp, 5,0.1f);
		}
		public override void SkillWait(int round)
		{
			sozai[4] = round;
			Debug.Log("スキルWait");
			bossChild.SkillWait(2);
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			Damage();
		}
		public override void SkillDamage()
		{
			Damage();
		}

		public override void SkillDamage(int num)
		{
			// Adds one back so the Damage call that follows leaves a total loss of num: Hp 20 with
			// num 3 becomes 18, then 17.
			Hp = Hp - num + 1;
			Damage();
		}
		public override void GimmickDamage(Piece gim = null)
		{
			Damage();
		} 
		public override void Damage(int matchX, int matchY)
		{
			Damage();
		} 

		public override void BeginOfTurn()
		{
			skill0 = skill1 = false;
		}

		public override void EndOfTurn()
		{
			// While the wait runs, the boss neither moves nor uses skills. On the turn the wait
			// reaches zero, DamageIdleReturn updates the bossChild display.
			if (sozai[4] > 0)
			{
				sozai[4]--;
				if (sozai[4] < 0) sozai[4] = 0;

				if (sozai[4] != 0) return;
				DamageIdleReturn();
			}
			else
			{
				Situation = PieceManager.PieceSituation.Ready;
				Container.runCortian(MakiMove);
			}
		}
		#endregion

		private void Damage()
		{
			Hp--;
			Debug.Log("Otani Hp"+Hp);
			
			bossChild.Damage(Hp, true);
			
			if (Hp <= 0)
			{
				if (dead)
					return;
				dead = true;
				
				bossChild.SetHp(Hp,5,0.1f, false);
				GimDelete(Id, true, 56);
				return;
			}
			
			
			AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit,1f);

			// During a skill wait, hits still cost HP but the skill check is skipped.
			if (sozai[4] > 0) return;
			DamageIdleReturn();
			//ボス技
			if (Hp % 10 == 0 || Hp == 5)
			{
				// Reached when HP has just dropped to a multiple of 10 or to 5, for example from
				// 11 to 10. skill0 is only flagged when BombCheck finds a heartBomb with 1 HP.
				if (BombCheck())
				{
					skill0 = true;
					BossAnimation();
				}
			}
		}

		#region boss

		private void Skill1()
		{
			// Walks the cells in the order RandomManager returns and converts the first ready
			// usual piece into piece data 67, so at most one piece changes.
			int[] ran = RandomManager.GetRandom(Grid.Width * Grid.Height);
			for (int i = 0; i < ran.Length; i++)
			{
				// Indices whose remainder by 9 is 7 or 8 are skipped: 24 gives 6 and is used,
				// while 25 gives 7 and is passed over.
				int n = ran[i] % 9;
				if (n > 6) continue;
				Piece gim = PieceManager.PieceMap[ran[i]];

				if (gim && gim.situation == PieceManager.PieceSituation.Ready &&
				    gim.pieceClass == PieceManager.PieceClass.UsualPiece)
				{
					PieceManager.action.InstantiateParticle(gim.Position,Pa[0]);
					gim.ChooseClass(gim.Position, PieceDataManager.GetPieceData(67));
					return;
				}
			}
		}

		private void Skill0()
		{
			for (int i = 0; i < 9; i++)
			{
				for (int j = 0; j < 9; j++)
				{
					var gim = PieceManager.PieceMap[i * Witdh + j];
					if (gim == null) continue;
					if (gim.State == PieceManager.PieceState.heartBomb && gim.hp == 1)
					{
						// Rebuilds each 1-HP heartBomb from the piece data of its own id.
						gim.ChooseClass(gim.Position, PieceDataManager.GetPieceData(gim.id));
						PieceManager.action.InstantiateParticle(new Vector2(i, j),Pa[0]);
					}
				}
			}
		}

		IEnumerator MakiMove()
		{
			Situation = PieceManager.PieceSituation.Moving;
			int cnt = 0;
			
			while (cnt < 2)
			{
				// Each hop goes to a random free cell around the current LastPos. The boss swaps
				// only into an empty cell or onto a dropping piece, and having no free cell ends
				// the loop early.
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos, true);
				if (nextPos != PieceManager.nilVector3)
				{
					PieceManager.gimSwapTime = 0.1f;
					Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
					if(gim == null || (gim != null && gim.drop)) PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
					else continue;
					cnt++;
					// The wait covers the 0.4 s swap before the next hop.
					yield return new WaitForSeconds(0.42f);
						
				}	
				else break;
			}

			if (Situation == PieceManager.PieceSituation.Moving)
				Situation = PieceManager.PieceSituation.Ready;

			if (!bossaction)
			{
				bossaction = true;
				skill1 = true;
				BossAnimation();
			}
			else bossaction = false;
			
		}

		bool BombCheck()
		{
			for (int i = 0; i < 9; i++)
			{
				for (int j = 0; j < 9; j++)
				{
					var gim = PieceManager.PieceMap[i * Witdh + j];
					if (gim == null) continue;
					if (gim.State == PieceManager.PieceState.heartBomb && gim.hp == 1)
						return true;
				}
			}

			return false;
		}
		
		void DamageIdleReturn()
		{
			bossChild.Damage(Hp, false);
		}
		#endregion
		
		private void BossAnimation()
		{
			// Action marks the boss as busy until event 8003 sets it back to Ready.
			Situation = PieceManager.PieceSituation.Action;
			bossChild.ChildTrigger();

		}
		public override void AnimCallFunc(int param)
		{
			// Both skills can run from one event if both flags were set in the same turn.
			if (param == 8003)
			{
				PlaySound(0, 0);
				if (skill0) Skill0();
				if (skill1) Skill1();
				if (Situation == PieceManager.PieceSituation.Action)
					Situation = PieceManager.PieceSituation.Ready;
			}
		}
	}
}
