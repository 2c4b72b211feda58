/*
 * Turns chosen normal pieces into arrow pieces after a jump animation, picking horizontal or
 * vertical for each one.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	public class RandomPowerForArrow : RandomSubSkill {
		public RandomPowerForArrow() : base(){}
		public override bool Chosen(int i){
			// Any existing normal piece qualifies; its situation is not checked.
			if(PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal){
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
				// Range(0, 2) returns 0 or 1, so each piece has an even chance of either
				// direction.
				if(UnityEngine.Random.Range(0,2) == 0){
					ChangeState(xs[i],PieceManager.PieceState.arrowHorizontal);
				}else{
					ChangeState(xs[i],PieceManager.PieceState.arrowVertical);
				}
			}
			AudioManager.PlaySoundEffect (AudioManager.GameSe.yajirushiGet, 1.0f);
			FinishSkill ();
		}
		
		/// <summary>
		/// Returns the game to Playing, hides the mask and clears isSkillLaunch, without clearing
		/// any particles.
		/// </summary>
		public override void FinishSkill(){
			GameManager.SetState (GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().disappear ();
			SkillManager.skillMana.isSkillLaunch = false;
		}
	}
}
