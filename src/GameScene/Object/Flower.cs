/*
 * A flower gimmick that counts its Hp down on a numeric display. On every hit, it converts one
 * random normal piece into the Tg[0] piece. The dead flag, set when Hp reaches zero, stops further
 * hits. That kill is reported through CheckTargetDie, while SkillDelete removes the flower without
 * reporting it.
 */
using UnityEngine;
using GameScene.Manager;
using System.Collections.Generic;

namespace GameScene.Object
{
	public class Flower : Gimmick
	{
		[SerializeField]
		private DynaNumRender flowerRender;
		GameManager.TargetScore targetScore;

		public override void InitProcessInside (Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
		{
			GameObject obj = PieceManager.action.InstantiateParticle ( Position, 184, -5, Animator.transform);
			// The serialized value is replaced by the renderer on the spawned child, which
			// DynaCount writes to.
			flowerRender = obj.GetComponent<DynaNumRender>();
			DynaCount(Hp);
		}

		public override void SaveDataFukki ()
		{
			DynaCount(Hp);
		}

		public override void GimmickDamage (Piece gim = null)
		{
			DamageProcess ();
		}

		public override void SkillDelete ()
		{
			Container.ScaleAndDestroy (false, false);
		}

		public override void PowerDamage (GameScene.Manager.PieceManager.PieceState powerState)
		{
			DamageProcess ();
		}

		public override void Damage (int matchX, int matchY)
		{
			DamageProcess ();
		}

		private void DamageProcess()
		{
			if (dead) {
				return;
			}
			PieceManager.action.InstantiateParticle ( Position, Pa [0], -5);
			Hp -= 1;
			DynaCount (Hp);
			SummonEvi ();
			if (Hp <= 0) {
				dead = true;
				PlaySound (0, 4);
				IncreaseTarget ();
			} else {
				// The sound index follows Acquisition, so its value picks which hit sound plays on
				// a surviving hit.
				PlaySound (0, this.Acquisition);
			}
		}

		private void SummonEvi()
		{
			List<Piece> myList = PieceManager.GetRandomPiece ( PieceManager.PieceState.normal, 1);
			// The loop converts at most one piece, stopping at the first non-null entry.
			for (int i = 0; i < myList.Count; i++) {
				if(myList[i]){
					PieceManager.action.InstantiateParticle ( myList[i].Position, Pa [0], -5);
					myList [i].ChooseClass (myList[i].Position, PieceDataManager.GetPieceData(Tg[0]), false, false);
					PlaySound (2, 3);
					break;
				}
			}
		}

		private void IncreaseTarget()
		{
			PlaySound (0, 1);
			Container.CheckTargetDie (true, 0, 1);
		}

		private void DynaCount(int count)
		{
			flowerRender.RenderSpriteNum (count, false);
		}
	}
}
