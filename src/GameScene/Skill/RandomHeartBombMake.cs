/*
 * Turns chosen ready normal pieces into heart bombs after a jump animation, and sometimes also
 * powers them up as bombs.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	public class RandomHeartBombMake : RandomSubSkill {
		public RandomHeartBombMake() : base(){}
		public override bool Chosen(int i){
			// Only existing normal pieces whose situation is Ready qualify.
			if(PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal && PieceManager.PieceMap[i].situation == PieceManager.PieceSituation.Ready){
				return true;
			}
			return false;
		}

		public override void Act(int i){
				SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceUp (xs, x);
				SkillAnimationmanager.GetComponent<AnimationManager> ().PieceJump (xs, x, this);
		}

		public override void AfterAnimation(){
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceDown ();
			for(int i = 0;i < x;i ++){
				// The cell index splits back into column (index / Grid.height) and row (index %
				// Grid.height). For example, with height 9, index 20 is column 2, row 2.
				Piece piece = PieceManager.action.PieceInstantiate (xs[i] / Grid.height, xs[i] % Grid.height, null, (int)PieceManager.SummonType.heart_bomb);
				// The integer Random.Range excludes its upper bound, so 36 of the 100 values pass,
				// giving a 36% chance. The power-up is skipped when instantiation returned null.
				if(UnityEngine.Random.Range(0,100) < 36 && (piece != null)){
					piece.PowerDamage (PieceManager.PieceState.bomb);
				}
			}

			AudioManager.PlaySoundEffect (AudioManager.GameSe.yajirushiGet, 1.0f);
			FinishSkill ();
		}
		
		/// <summary>
		/// Unlike RandomDeleteShape.FinishSkill, this does not clear particles, but it does reset
		/// isSkillLaunch on SkillManager.skillMana.
		/// </summary>
		public override void FinishSkill(){
			GameManager.SetState (GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().disappear ();
			SkillManager.skillMana.isSkillLaunch = false;
		}
	}
}
