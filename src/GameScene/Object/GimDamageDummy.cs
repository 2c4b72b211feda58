/*
 * Gimmick that handles any damage route the same way. It plays a sound, passes its Hp to
 * bossChild, spawns particle Pa[0] and forwards a GimmickDamage of state Tg[0] through
 * PieceManager.action.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object
{
	public class GimDamageDummy : Gimmick
	{
		/// <summary>
		/// Inits the process inside.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="data">Data.</param>
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
			bossChild.Init(this,false);
			bossChild.SetHp(Hp,5.0f,2.0f,true);
		}

		public override void SaveDataFukki () {}
		public override void PowerDamage (PieceManager.PieceState powerState) { Damage();} // パワー
		public override void GimmickDamage (Piece gim = null) { Damage(); } // ふれんど
		public override void SkillDamage () { Damage();} // みき
		/// <summary>
		/// Only this route lowers Hp, by num; every other route leaves Hp unchanged.
		/// </summary>
		public override void SkillDamage ( int num ) { Hp = Hp-num; Damage();} // みき
		public override void Damage (int matchX, int matchY) { Damage(); } // 通常ピース
		
		private void Damage(){
			PlaySound(0, 0);
			
			bossChild.Damage(Hp,true);
			PieceManager.action.InstantiateParticle(Position,Pa[0]);
			PieceManager.action.GimmickDamage((PieceManager.PieceState)Tg[0],Container,Container.limit,Pa[1]);
		}
	}
}
