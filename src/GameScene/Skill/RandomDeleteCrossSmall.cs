/*
 * Destroys a plus shape of up to five cells around each chosen piece. Chosen filters which cells
 * can be picked. Act hands xs, x and this skill to ParticleManager for one hit particle.
 * AfterEachAnimation(i) lifts xs[i] above the screen mask. AfterAnimation lowers the mask,
 * destroys each centre and its in-range neighbours, drops the board once and calls FinishSkill,
 * which clears particles and returns the game to Playing.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>
	/// Clears each chosen piece plus its four direct neighbours.
	/// </summary>
	public class RandomDeleteCrossSmall : RandomSubSkill {

		public RandomDeleteCrossSmall() : base(){}

		/// <summary>
		/// Empty cells and any state outside the seven listed are never picked.
		/// </summary>
		public override bool Chosen(int i){
			Piece piece = PieceManager.PieceMap[i];
			if(piece == null){
				return false;
			}
			if(piece.State == PieceManager.PieceState.normal || piece.State == PieceManager.PieceState.arrowHorizontal || piece.State == PieceManager.PieceState.arrowVertical || piece.State == PieceManager.PieceState.bomb || piece.State == PieceManager.PieceState.rainbow || piece.State == PieceManager.PieceState.eviPiece || piece.State == PieceManager.PieceState.dyna){
				return true;
			}
			return false;
		}

		public override void Act(int i){
				SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (xs, this.x,(SubSkill)this, ParticleManager.SkillParticle.hit);
		}
		
		public override void AfterEachAnimation(int i){
				SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceUp (xs [i]);
		}

		public override void AfterAnimation(){
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceDown ();
			for(int i = 0;i < x;i ++){
				DestroyPiece(xs[i]);
				
				//上
				if(xs[i]+1 < 80 && xs[i] % 9 != 8){
					DestroyPiece(xs[i]+1);
				}
				//下
				if(xs[i]-1 >= 0 && xs[i] % 9 != 0){
					DestroyPiece(xs[i]-1);
				}
				//右
				if(xs[i]+9 < 80){
					DestroyPiece(xs[i]+9);
				}
				//左
				if(xs[i]-9 >= 0){
					DestroyPiece(xs[i]-9);
				}
			}
			// DestroyPiece runs for every cell before the board drops once. Duplicate neighbours
			// are destroyed twice.
			PieceManager.action.DropPiece (0.38f);
			FinishSkill ();
		}

		public override void FinishSkill(){
			SkillAnimationmanager.GetComponent<ParticleManager> ().AllParticleDelete ();
			GameManager.SetState (GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().disappear ();
		}
	}
}
