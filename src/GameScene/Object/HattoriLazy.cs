/*
 * Gimmick whose hits only play one of three random sounds; Hp changes solely through
 * SkillDamage(int).
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;


namespace GameScene.Object
{
	public class HattoriLazy : Gimmick
	{
		/// <summary>
		/// Inits the process inside.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="data">Data.</param>
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
			bossChild.Init(this,false);
			bossChild.SetHp(Hp,5.0f,0.1f,true);
		}

		public override void SaveDataFukki () {}
		public override void PowerDamage (PieceManager.PieceState powerState) { Damage();} // パワー
		public override void GimmickDamage (Piece gim = null) { Damage(); } // ふれんど
		public override void SkillDamage () { Damage();} // みき
		public override void SkillDamage ( int num ) { Hp = Hp-num; Damage();} // みき
		public override void Damage (int matchX, int matchY) { Damage(); } // 消え物

		public override void BeginOfTurn()
		{
		}

		public override void EndOfTurn(){
			// Integer range 0 to 2, so a move starts on one turn in three on average. Sprite 0
			// shows while moving, and sprite 2 once EndMoving runs.
			int randum = Random.Range(0,3);

			if(randum==0){
				Render.sprite = mySprites[0];
				StartPieceMove(2,1.5f);
			}
		}
		
		private void Damage(){
			// ドカン
			int randum = Random.Range(0,3);
			PlaySound(0, randum);
		}

		private void DamageIdleReturn(){
			bossChild.Damage(Hp,false);
		}

		public override void EndMoving(){
			Render.sprite = mySprites[2];
		}
	}
}
