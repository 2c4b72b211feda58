/*
 * Gimmick that fades in and out on a random timer. When its animation calls back, it copies its
 * own data onto a random normal piece and turns its own cell into a random piece type from Tg[0]
 * to Tg[1]. Hits take Hp and spawn a particle; at 0 Hp it scales out and is destroyed.
 */
using UnityEngine;
using System.Collections;
using GameScene.Manager;


namespace GameScene.Object
{
	public class Ghost : Gimmick
	{
		/// <summary>
		/// Inits the process inside.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="data">Data.</param>
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(7);
			Container.AlphaZero();
			Container.AlphaChange(-1,true);
			
			Container.runCortian(WaitAndFade);
		}


		public override void SaveDataFukki () {AnimCallBack();}

		/// <summary>
		/// Skills the delete.
		/// </summary>
		public override void SkillDelete ()
		{
			Hp = 0;
			DeleteCloud();
		}

		/// <summary>
		/// Skills the damage.
		/// </summary>
		public override void SkillDamage ()
		{
			getDamage();
		}
		
		/// <summary>
		/// みき用フレンド編処理
		/// </summary>
		/// <param name="num">Number.</param>
		public override void SkillDamage (int num) { 
			// Takes num - 1 here and one more in getDamage, num in total; e.g. Hp 5 with num 3
			// ends at 2.
			Hp -= (num-1);
			getDamage();
		} // フレンド
		public override void PowerDamage (PieceManager.PieceState powerState){getDamage();}
		public override void Damage (int matchX, int matchY){getDamage();}
		public override void GimmickDamage (Piece gim = null) {getDamage();} // フレンド
		
		public void getDamage(){
			--Hp;
			if(!noPar){
			PieceManager.action.InstantiateParticle(Position,Pa[0]);
			}
			
			if(Hp <= 0)
			{
				DeleteCloud();
				return;
			}
		}
		
		//=========================================
		// 雲を削除する
		//=========================================
		private void DeleteCloud(){
			Container.ScaleAndDestroy(false,false,0.3f);
		}
		
		private IEnumerator WaitAndFade(){
			while(Situation != PieceManager.PieceSituation.Dead){
				// Integer Random.Range excludes the upper bound, so with Acquisition 5 it waits 3
				// to 6 whole seconds.
				int rand = Random.Range(Acquisition-2,Acquisition+2);
				yield return new WaitForSeconds(rand);
				Container.AlphaChange(1,false);
			}
		}

		public override void AnimCallBack () {
			FadeAndCreateSprit();
		}
		
		private void FadeAndCreateSprit(){
			PlaySound(0, 0);
			PlaySound(1, 1);
		
			bool find = false;
			
			// Only the first existing piece in the random list receives the data.
			foreach (Piece piece in PieceManager.GetRandomPiece(PieceManager.PieceState.normal, 81))
			{
				if (piece)
				{
					piece.SetData(Id, Hp, 0, State, sozai, Acquisition);
					PieceManager.action.InstantiateParticle(piece.Position,Pa[1]);
	
					find = true;
					
					break;
				}
			}
			
			if (find){
				// The +1 makes Tg[1] itself reachable, since the integer upper bound is excluded.
				int num = Random.Range(Tg[0],Tg[1] + 1);
				Container.ChooseClass(Position,PieceDataManager.GetPieceData(num),false,false);
			}else{
				// With no normal piece found, the cell keeps this gimmick and repeats the
				// AlphaChange call made at init.
				Container.AlphaChange(-1,true);
			}
		}
	}
}
