/*
 * Spreads each chosen piece's type to its four direct neighbours. AfterEachAnimation lifts xs[i]
 * and records its current type in TypeMap[i]. AfterAnimation lowers the mask and applies every
 * type change first, each centre back to its recorded type and each neighbour that passes
 * PieceCheck. Only then does it run RuleCheck on every touched cell, before FinishSkill clears
 * particles and restores Playing. PieceCheck decides both which cells can be chosen and which
 * neighbours change.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	/// <summary>
	/// Copies each chosen piece's type onto its four direct neighbours.
	/// </summary>
	public class RandomInfectionTypeCross : RandomSubSkill{
		private int TypeMapCount;
		/// <summary>
		/// Sized for the whole board but filled by chosen order, slot i holding the type of xs[i].
		/// </summary>
		private PieceManager.PieceType[] TypeMap = new PieceManager.PieceType[Grid.Height * Grid.width];

		public RandomInfectionTypeCross() : base(){}

		public override bool Chosen(int i){
			return PieceCheck(i);
		}

		public override void Act(int i){
			SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (xs, this.x,(SubSkill)this, ParticleManager.SkillParticle.hit);
		}
		
		public override void AfterEachAnimation(int i){
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceUp (xs [i]);
			// The type is taken here during the animation, indexed by chosen order, so
			// AfterAnimation uses the type as it stood then.
			TypeMap [i] = PieceManager.PieceMap [xs [i]].Type;
			TypeMapCount++;
		}
		
		public override void AfterAnimation(){
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceDown (xs, x);
			for(int i = 0;i < x;i ++){
				//中心
				PieceManager.PieceType Type = TypeMap[i];
				// An earlier centre's spread can change this cell when it is also that centre's
				// neighbour, so its recorded type is put back.
				if(PieceManager.PieceMap[xs[i]].Type != Type){
					PieceManager.PieceMap[xs[i]].ChangeState(Type, 1);
				}
				//上
				if(xs[i]+1 < (Grid.height*Grid.width) && xs[i] % 9 != 8){
					if(PieceCheck(xs[i]+1)){
						PieceManager.PieceMap[xs[i]+1].ChangeState(Type, 1);
					}
				}
				//下
				if(xs[i]-1 >= 0 && xs[i] % 9 != 0){
					if(PieceCheck(xs[i]-1)){
						PieceManager.PieceMap[xs[i]-1].ChangeState(Type, 1);
					}
				}
				//右
				if(xs[i]+9 < (Grid.height*Grid.width) ){
					if(PieceCheck(xs[i]+9)){
						PieceManager.PieceMap[xs[i]+9].ChangeState(Type, 1);
					}
				}
				//左
				if(xs[i]-9 >= 0 ){
					if(PieceCheck(xs[i]-9)){
						PieceManager.PieceMap[xs[i]-9].ChangeState(Type, 1);
					}
				}
			}
			//前からコンボチェックするとコンボが起きてしまうので先に変身について全て終了し、変身が終了後コンボチェックを行う
			for(int i = x-1;i >= 0;i --){
				//中心
				if(PieceManager.PieceMap[xs[i]] != null){
					// Unlike the change loop, the ±1 steps here have no mod-9 guard, so a cell
					// just across a multiple-of-9 boundary is also checked; each cell is
					// null-checked before RuleCheck.
					PieceManager.PieceMap[xs[i]].RuleCheck();
				}
				//上
				if(xs[i]+1 < (Grid.height*Grid.width) ){
					if(PieceManager.PieceMap[xs[i]+1] != null){
						PieceManager.PieceMap[xs[i]+1].RuleCheck();
					}
				}
				//下
				if(xs[i]-1 >= 0){
					if(PieceManager.PieceMap[xs[i]-1] != null){
						PieceManager.PieceMap[xs[i]-1].RuleCheck();
					}
				}
				//右
				if(xs[i]+9 < (Grid.height*Grid.width) ){
					if(PieceManager.PieceMap[xs[i]+9] != null){
						PieceManager.PieceMap[xs[i]+9].RuleCheck();
					}
				}
				//左
				if(xs[i]-9 >= 0 ){
					if(PieceManager.PieceMap[xs[i]-9] != null){
						PieceManager.PieceMap[xs[i]-9].RuleCheck();
					}
				}
			}
			FinishSkill ();
		}
		
		public override void FinishSkill(){
			SkillAnimationmanager.GetComponent<ParticleManager> ().AllParticleDelete ();
			GameManager.SetState (GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().disappear ();
		}

		/// <summary>
		/// Returns false for an empty cell.
		/// </summary>
		private bool PieceCheck(int pos){
			Piece piece = PieceManager.PieceMap[pos];
			if(piece == null){
				return false;
			}
			// Rainbow and dyna pieces are left out, so they never change type.
			return piece.State == PieceManager.PieceState.normal || piece.State == PieceManager.PieceState.arrowVertical || piece.State == PieceManager.PieceState.arrowHorizontal || piece.State == PieceManager.PieceState.bomb || piece.State == PieceManager.PieceState.eviPiece;
		}
	}

}
