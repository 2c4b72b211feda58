using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;
using DG.Tweening;
using System.Collections;

namespace GameScene.Object
{
	/// <summary>
	/// Frozen tile. Skills and bombs melt it at once, and an adjacent flame melts it at turn end.
	/// It becomes a normal piece afterwards.
	/// </summary>
	public class FrozenPiece : Gimmick
	{
		/// <summary>
		/// Initializes this instance.
		/// 初期化処理
		/// </summary>
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
		}

		/// <summary>
		/// Skills the delete.
		/// </summary>
		public override void SkillDelete()
		{
			// Hp is set to 0 and damageProcess lowers it once more, so Die always runs.
			Hp = 0;
			GameManager.action.PuzzleScore = 80;
			damageProcess();
		}

		/// <summary>
		/// Skills the damage.
		/// </summary>
		public override void SkillDamage()
		{
			Hp = 0;
			damageProcess();
		}

		public override void SkillAction()
		{
			Hp = 0;
			damageProcess();
		}

		/// <summary>
		/// パワーダメージ
		/// </summary>
		/// <param name="powerstate">Powerstate.</param>
		public override void PowerDamage(PieceManager.PieceState powerstate){
			// Of all power-ups, only the bomb breaks the ice.
			if(powerstate == PieceManager.PieceState.bomb){
				SkillDelete();
			}
		}

		/// <summary>
		/// Gims the damage.
		/// </summary>
		/// <param name="gim">Gim.</param>
		public override void GimmickDamage(Piece gim = null)
		{
			// Only the listed gimmicks can damage the ice. A null gim is ignored.
			if(gim && (gim.State == PieceManager.PieceState.winter_general || gim.State == PieceManager.PieceState.friend_otani)){
				damageProcess();
			}
		}

		/// <summary>
		/// Damages the process.
		/// </summary>
		private void damageProcess(){
			PlaySound(0, 0);

			PieceManager.action.InstantiateParticle(Position,146);

			--Hp;
			if(Hp <= 0)
			{
				Die();
			}
		}

		/// <summary>
		/// Die this instance.
		/// </summary>
		private void Die(){
			Debug.LogError("FrozenPiece");

			// The dead flag stops a second conversion when several damage sources land in the same
			// frame.
			if(dead)
			{
				return;
			}
			dead = true;
			Container.runCortian(dddd);
		}

		/// <summary>
		/// 少し待ってから通常ピースに戻す
		/// </summary>
		/// <returns>The ddd.</returns>
		private IEnumerator dddd(){
			// The short delay lets the break particle and sound start before the piece changes
			// state.
			yield return new WaitForSeconds(0.1f);
			PieceManager.action.ChangeStateAndCheck(Container,PieceManager.PieceState.normal);
		}

		/// <summary>
		/// Ends the of turn.
		/// </summary>
		public override void EndOfTurn(){
			CheckFlame ();
		}

		/// <summary>
		/// フレイムがあるかどうかってやつ
		/// </summary>
		private void CheckFlame(){
			int num = (int)Position.x*Grid.Width + (int)Position.y;
			// Converts to grid coordinates: tx is the row, ty the column, on a 9-wide map.
			int tx = num / 9;
			int ty = num % 9;
			
			Piece piece = PieceManager.PieceMap[0];
			
			// The right neighbour is checked only while ty + 1 is below 9.
			if (ty+1 < 9){
				num++;
				piece = PieceManager.PieceMap[num];
				
				if (piece && piece.state == PieceManager.PieceState.flame){
					Tokeru();
					return;
				}
				
				// num is restored after each probe so every direction is measured from this tile.
				num--;
			}
			
			if (ty-1 >= 0){
				num--;
				piece = PieceManager.PieceMap[num];
				
				if (piece && piece.state == PieceManager.PieceState.flame){
					Tokeru();
					return;
				}
				
				num++;
			}
			
			if (tx+1 < 9){
				num += 9;
				piece = PieceManager.PieceMap[num];
				
				if (piece && piece.state == PieceManager.PieceState.flame){
					Tokeru();
					return;
				}
				
				num -= 9;
			}
			
			if (tx-1 >= 0){
				num -= 9;
				piece = PieceManager.PieceMap[num];	
				
				if (piece && piece.state == PieceManager.PieceState.flame){
					Tokeru();
					return;
				}
			}
		}

		/// <summary>
		/// 溶ける
		/// </summary>
		private void Tokeru ()
		{
			PieceManager.action.InstantiateParticle(Position,147);
			PlaySound(0, 1);
			Die ();
		}
	}
}
