/*
 * A target gimmick that reports to its container once, through CheckTarget(true), on the first
 * skill delete or gimmick hit; later hits are ignored.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object
{
	public class Mato:Gimmick
	{

		public override void InitProcessInside (Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
		}
		public override void SkillDelete ()
		{
			DamageProcess ();
		}
		public override void GimmickDamage(Piece piece)
		{
			DamageProcess ();
		}


		private void DamageProcess()
		{
			if (dead) {
				return;
			}
			dead = true;
			Container.CheckTarget (true);
		}
	
	}
}
