/*
 * Turns chosen normal pieces into bombs after a jump animation, then plays the bomb sound and ends
 * the skill.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	public class RandomPowerForBomb : RandomSubSkill {
		public RandomPowerForBomb() : base(){}
		public override bool Chosen(int i){
			// Any existing normal piece qualifies; unlike RandomHeartBombMake, its situation is
			// not checked.
			if(PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal){
				return true;
			}
			return false;
		}
		
		public override void Act(int i){
				// Raises the chosen pieces on the mask and starts their jump, passing this skill
				// to the animation manager.
				SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceUp (xs, x);
				SkillAnimationmanager.GetComponent<AnimationManager> ().PieceJump (xs, x, this);
		}
		
		public override void AfterAnimation(){
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceDown ();
			for(int i = 0;i < x;i ++){
				ChangeState(xs[i],PieceManager.PieceState.bomb);
			}
			AudioManager.PlaySoundEffect (AudioManager.GameSe.bombGet, 1.0f);
			FinishSkill ();
		}
		
		/// <summary>
		/// Same ending as the other power-up skills: state back to Playing, mask hidden, and
		/// isSkillLaunch cleared.
		/// </summary>
		public override void FinishSkill(){
			GameManager.SetState (GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().disappear ();
			SkillManager.skillMana.isSkillLaunch = false;
		}
	}
}
