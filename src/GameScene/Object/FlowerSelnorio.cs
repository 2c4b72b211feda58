/*
 * A friendly boss child. When damaged, it passes its Hp to bossChild and plays a trigger
 * animation. That animation's event 8003 turns random normal pieces into flower pieces. The attack
 * flag keeps only one animation pending and is cleared by that event. At the end of each turn,
 * MakiMove moves it one step onto a random neighbouring cell.
 */
using UnityEngine;
using System.Collections;
using GameScene.Manager;
using System.Collections.Generic;

namespace GameScene.Object
{
	public class FlowerSelnorio : Gimmick
	{
		bool attack = false;

		public override void InitProcessInside (Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
		{
			Container.isFriend = true;
			bossChild.Init(this);
			bossChild.SetHp (Hp, 5, 0.1f, false);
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

		public override void Damage (int x, int y)
		{
			Damage ();
		}

		public override void BeginOfTurn()
		{
		}

		public override void EndOfTurn ()
		{
			Container.runCortian (MakiMove);
		}

		#region ギミックイベント : private 関数

		private void Damage()
		{
			PlaySound (0, 0);
			bossChild.Damage (Hp);
			// While an attack animation is pending, hits still update bossChild but do not
			// retrigger it.
			if (attack) {
				return;
			}
			attack = true;
			BossAnimation ();
		}

		private void Skill0()
		{
			List<Piece> myList = PieceManager.GetRandomPiece ( PieceManager.PieceState.normal, 1);
			for (int i = 0; i < myList.Count; i++) {
				if(myList[i]){
					
					PlaySound (1, 1);
					//sozaiを使用するとshader利用したフレーム消去の関係から
					//フレームのorderをあげるための所を通らないことになり消えてしまう
					int rand = Random.Range(0,100);
					PieceManager.SummonType sum = PieceManager.SummonType.flower3;
					// rand runs from 0 to 99: values 0–9 give flower_1 (10%), 10–29 give flower2
					// (20%), and the rest give flower3 (70%).
					if (rand < 10)
						sum = PieceManager.SummonType.flower_1;
					else if (rand < 30)
						sum = PieceManager.SummonType.flower2;

					PieceManager.action.InstantiateParticle (myList[i].Position, 198, -5);
					myList [i].ChooseClass (Vector2.zero, PieceDataManager.GetPieceData((int)sum), false, false);
				}
			}
		}

		private IEnumerator MakiMove()
		{
			Situation = PieceManager.PieceSituation.Moving;

			int count = 0;
			// Loops until one move succeeds. A target cell holding a piece that is not dropping
			// makes it draw another random cell, and having no free cell ends the loop.
			while (count < 1) {
				
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly ( LastPos, true);
				if (nextPos != PieceManager.nilVector3) {

					PieceManager.gimSwapTime = 0.1f;

					// The cell index is x * Grid.Width + y; with a width of 9, (2, 3) gives 21.
					Piece gim = PieceManager.PieceMap [(int)nextPos.x * Grid.Width + (int)nextPos.y];
					if (!gim || (gim && gim.drop)) {
						PieceManager.SwapGimmickPiece (Container, Position, nextPos, 0.4f, 0f, false);
					} else {
						continue;
					}
					count++;
					yield return new WaitForSeconds (0.42f);
				} else {
					break;
				}
			}
			// Resets to Ready only if nothing, such as a hit setting Action, changed Situation
			// during the move.
			if (Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
		}
		#endregion

		private void DamageIdleReturn()
		{
			bossChild.Damage (Hp);
		}

		private void BossAnimation()
		{
			Situation = PieceManager.PieceSituation.Action;
			bossChild.ChildTrigger ();
		}

		public override void AnimCallFunc (int param)
		{
			switch (param) {
			case 8003:
				PieceManager.action.InstantiateParticle (Position, 74, -40);
					Skill0();
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
				attack = false;
				break;
			}
		}
	}
}
