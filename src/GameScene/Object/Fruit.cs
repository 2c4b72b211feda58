using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object
{
	/// <summary>
	/// Fruit that flies to a pan_cake piece and damages it when destroyed. Without one, it counts
	/// toward the target or simply disappears.
	/// </summary>
	public class Fruit : Gimmick
	{
		//高いきのpiece
		private Piece tree;

		/// <summary>
		/// Inits the process inside.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="data">Data.</param>
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
		}
		
		/// <summary>
		/// Skills the delete.
		/// </summary>
		public override void SkillDelete(){
			DamageProcess();
		}

		public override void GimmickDamage (Piece gim = null)
		{
			DamageProcess();
		}

		public override void PowerDamage (PieceManager.PieceState powerState)
		{
			DamageProcess();
		}

		/// <summary>
		/// Damage the specified matchX and matchY.
		/// </summary>
		/// <param name="matchX">Match x.</param>
		/// <param name="matchY">Match y.</param>
		public override void Damage (int matchX, int matchY){
			DamageProcess ();
		}

		/// <summary>
		/// Damages the process.
		/// </summary>
		private void DamageProcess(){

			// The dead flag makes several hits in one resolution count only once.
			if(dead)
			{
				return;
			}
			dead = true;

			PlaySound(0, 0);

			if (CheckTree()) {
				return;
			}

			if (Container.CheckTarget(true, 0, false, false)){
				return;
			}

			Container.ScaleAndDestroy(false,false,0.3f);
		}

		/// <summary>
		/// Checks the tree.
		/// </summary>
		/// <returns><c>true</c>, if tree was checked, <c>false</c> otherwise.</returns>
		private bool CheckTree(){
			for (int i = 0; i<81; i++){
				Piece piece = PieceManager.PieceMap[i];
				
				if (piece && piece.state == PieceManager.PieceState.pan_cake){
					PlaySound(1, 1);
					tree = piece;
					// Removed from the list before flying, so the board no longer treats this cell
					// as occupied.
					Container.RemoveFromList();
					Util.MoveToEase(Container, piece.Position, 1, -2);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Animations the call func.
		/// </summary>
		/// <param name="i">The index.</param>
		public override void AnimCallFunc(int i) {
			// Event 99 fires when the flight animation ends. The tree may already be gone.
			if(i == 99) {
				if(tree) {
					tree.GimmickDamage(Container);
				}
				Container.ScaleAndDestroy(false,false,0.3f);
			}
		}
	}
}
