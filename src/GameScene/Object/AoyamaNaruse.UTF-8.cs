/*
 * Runs a boss gimmick that, after each turn, hops to a random free neighbouring cell and then
 * plays its attack animation. Hits only play a sound. When the animation reaches event 8003, the
 * gimmick spawns a particle. It then places cloud_1 gimmicks on the cells between itself and a
 * randomly chosen naruse_choco piece.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class AoyamaNaruse : Gimmick
	{
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.bossChild.Init(this, false);
			this.bossChild.SetHp(this.Hp, 5f, 0.1f, false);
		}

		public override void SkillDamage()
		{
			this.Damage();
		}

		public override void SkillDamage(int num)
		{
			this.Damage();
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.Damage();
		}

		public override void GimmickDamage(Piece gim = null)
		{
			this.Damage();
		}

		public override void Damage(int x, int y)
		{
			this.Damage();
		}

		public override void BeginOfTurn()
		{
		}

		public override void EndOfTurn()
		{
			// MakiMove is a coroutine, so the move and the animation finish after this method has
			// returned.
			this.Container.runCortian(new Piece.FuncTest(this.MakiMove));
		}

		private void Damage()
		{
			this.PlaySound(1, 3);
		}

		private void Skill0()
		{
			int soundIndex = UnityEngine.Random.Range(0, 3);
			this.PlaySound(0, soundIndex);
			int offsetX = -1;
			int offsetY = -1;
			List<Piece> createList = new List<Piece>();
			// Each returned piece steers the clouds; if the list comes back empty, no clouds are
			// placed.
			List<Piece> randomPiece = PieceManager.GetRandomPiece(PieceManager.PieceState.naruse_choco, 1, false, 6);
			for (int i = 0; i < randomPiece.Count; i++)
			{
				if (randomPiece[i])
				{
					// Each axis offset becomes +1 if the target lies beyond the boss, 0 if level
					// with it, and otherwise keeps -1. Example: boss at (3,4) and target at (1,6)
					// give offsetX -1 and offsetY +1, so clouds go to (2,4), (2,5) and (3,5).
					if ((float)randomPiece[i].LastPos.x > this.LastPos.x)
					{
						offsetX = 1;
					}
					if ((float)randomPiece[i].LastPos.y > this.LastPos.y)
					{
						offsetY = 1;
					}
					if ((float)randomPiece[i].LastPos.x == this.LastPos.x)
					{
						offsetX = 0;
					}
					if ((float)randomPiece[i].LastPos.y == this.LastPos.y)
					{
						offsetY = 0;
					}
					createList.Add(PieceManager.RegenGim(PieceManager.SummonType.cloud_1, new Vector3(this.LastPos.x + (float)offsetX, this.LastPos.y), true));
					createList.Add(PieceManager.RegenGim(PieceManager.SummonType.cloud_1, new Vector3(this.LastPos.x + (float)offsetX, this.LastPos.y + (float)offsetY), true));
					createList.Add(PieceManager.RegenGim(PieceManager.SummonType.cloud_1, new Vector3(this.LastPos.x, this.LastPos.y + (float)offsetY), true));
				}
			}
		}

		private IEnumerator MakiMove()
		{
			this.Situation = PieceManager.PieceSituation.Moving;
			int i = 0;
			while (i < 1)
			{
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(this.LastPos, true);
				// nilVector3 marks that no neighbouring space without a gimmick exists, so the
				// boss stays put and goes straight to its animation.
				if (nextPos == PieceManager.nilVector3)
				{
					break;
				}
				PieceManager.gimSwapTime = 0.1f;
				// The piece map is indexed as x * Grid.Width + y.
				Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
				if (gim == null || (gim != null && gim.drop))
				{
					PieceManager.SwapGimmickPiece(this.Container, this.Position, nextPos, 0.4f, 0f, false);
				}
				else
				{
					// An occupied, non-dropping cell is skipped without counting, so another
					// random neighbour is drawn on the next pass.
					continue;
				}
				i++;
				// The 0.42 s wait outlasts the 0.4 s swap, so the animation starts after the piece
				// has arrived.
				yield return new WaitForSeconds(0.42f);
			}
			this.BossAnimation();
			if (this.Situation == PieceManager.PieceSituation.Moving)
			{
				this.Situation = PieceManager.PieceSituation.Ready;
			}
			yield break;
		}

		private void DamageIdleReturn()
		{
			this.bossChild.Damage(this.Hp, false);
		}

		private void BossAnimation()
		{
			this.Situation = PieceManager.PieceSituation.Action;
			this.bossChild.ChildTrigger();
		}

		public override void AnimCallFunc(int param)
		{
			if (param == 8003)
			{
				PieceManager.action.InstantiateParticle(this.Position, 221, -5f, null);
				this.Skill0();
				if (this.Situation == PieceManager.PieceSituation.Action)
				{
					this.Situation = PieceManager.PieceSituation.Ready;
				}
				this.attack = false;
			}
		}

		private bool attack;
	}
}
