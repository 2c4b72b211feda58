/*
 * Friend-side gimmick that loses one Hp per hit and starts an attack animation only while a gomi
 * piece exists on the board. The animation's 8003 callback removes one random gomi piece. At the
 * end of each turn it walks up to two steps to random neighbouring cells in a coroutine, marked
 * Moving meanwhile. The attack flag blocks new animations from the moment one starts until the
 * 8003 callback clears it.
 */
using UnityEngine;
using System.Collections;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object
{
	public class FriendWatabe : Gimmick
	{
		// 攻撃したかどうか
		private bool attack = false;
		
		// 牛乳を使用したかどうか
		private bool checkmilk = false;

		//=========================================
		// 初期化
		//=========================================
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
			Container.isFriend = true;
			bossChild.Init(this,true);
			bossChild.SetHp(Hp,5.0f,0.1f,false);
		}

		public override void SkillDamage () { Damage (); } // みき
		public override void SkillDamage ( int num ) { Damage (); } // みき
		public override void PowerDamage (PieceManager.PieceState powerState) { Damage (); } // パワー
		public override void GimmickDamage (Piece gim = null) { Damage (); } // ふれんど
		public override void Damage (int matchX, int matchY) { Damage(); } // 消え物
		
		/// <summary>
		/// フレンド編
		/// ターンの最初
		/// </summary>
		public override void BeginOfTurn(){
			checkmilk = false;
		}
		
		/// <summary>
		/// フレンド編
		/// ターンの最後
		/// </summary>
		public override void EndOfTurn()
		{
			Container.runCortian(MakiMove);
		}

		private void Damage(){
			--Hp;
			
			// サウンドの再生
			PlaySound(0, 0);
			
			bossChild.Damage(Hp,false);
			
			// With no gomi on the board a hit only costs Hp, and no attack is started.
			if(checkGomi())
			{
				if (attack)
				{
					return;
				}
				attack = true;
				BossAnimation();
			}
		}

		/// <summary>
		/// Skill0
		/// ごみを削除
		/// </summary>
		private void Skill0(int num)
		{
			//Gimmickのチェック
			Debug.LogError("Maki Milk Drink "+num);
			// Collects the indices of all gomi cells in the 81-cell map and then picks one of them
			// uniformly; with none found nothing happens.
			int[] array = new int[81];
			int num2 = 0;
			Piece piece = PieceManager.PieceMap[0];
			for (int i = 0; i < 81; i++)
			{
				piece = PieceManager.PieceMap[i];
				
				if (piece && piece.state == PieceManager.PieceState.gomi)
				{
					array[num2] = i;
					num2++;
				}
			}

			if (num2 > 0)
			{
				int num3 = array[Random.Range(0, num2)];
				
				piece = PieceManager.PieceMap[num3];
				// The index is split as row = index / 9 and column = index % 9, so the map is read
				// as 9 wide here; e.g. index 40 gives (4, 4).
				int ps_x = num3/9;
				int ps_y = num3%9;
				piece.SkillDelete();
				PieceManager.action.InstantiateParticle(new Vector2(ps_x, ps_y),15);//PieceState.gomi
				
			}
		}

		/// <summary>
		/// Checks the gomi.
		/// </summary>
		/// <returns><c>true</c>, if gomi was checked, <c>false</c> otherwise.</returns>
		private bool checkGomi(){
			Piece piece = PieceManager.PieceMap[0];
			for (int i = 0; i < 81; i++)
			{
				piece = PieceManager.PieceMap[i];
				
				if (piece && piece.state == PieceManager.PieceState.gomi)
				{
					checkmilk = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 移動
		/// </summary>
		private IEnumerator MakiMove(){
			
			Situation = PieceManager.PieceSituation.Moving;
			
			for (int i=0; i<2; i++){
				// Each step searches around LastPos; a nilVector3 result means there is no free
				// neighbour and ends the walk early.
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos,true);
				
				// 空きがない場合は移動出来ない
				if (nextPos == PieceManager.nilVector3){
					break;
				}

				PieceManager.gimSwapTime = 0.1f;
				Piece piece_next = PieceManager.PieceMap[(int)nextPos.x*Grid.Width+(int)nextPos.y];

				//いやだったけどここに置きました
				if(!piece_next || (piece_next && piece_next.drop)){
					// Moves only into an empty cell or one whose piece has drop set; otherwise the
					// step counter is undone and the search repeats.
					PieceManager.SwapGimmickPiece(Container, Position, nextPos,0.4f,0.0f,false);
				}else{
					i--;
					continue;
				}
				// Waits 0.42 s, just past the 0.4 s swap time, so each swap finishes before the
				// next step starts.
				yield return new WaitForSeconds(0.42f);
			}
			
			// Ready is restored only if nothing changed Situation during the walk.
			if(Situation == PieceManager.PieceSituation.Moving){
				Situation = PieceManager.PieceSituation.Ready;
			}
		}
		
		/// <summary>
		/// Damages the idle return.
		/// </summary>
		private void DamageIdleReturn(){
			bossChild.Damage(Hp,false);
		}
		
		/// <summary>
		/// Bosses the animation.
		/// </summary>
		private void BossAnimation(){
			Situation = PieceManager.PieceSituation.Action;
			PlaySound(0, 1);
			bossChild.ChildTrigger();
		}
		
		/// <summary>
		/// Animations the call func.
		/// </summary>
		/// <param name="param">Parameter.</param>
		public override void AnimCallFunc(int param) {
			if(param == 8003){
				PieceManager.action.InstantiateParticle(Position,74,-40f);
				Skill0(1);
				if(Situation == PieceManager.PieceSituation.Action){
					Situation = PieceManager.PieceSituation.Ready;
				}
				attack = false;
			}
		}
	}
}
