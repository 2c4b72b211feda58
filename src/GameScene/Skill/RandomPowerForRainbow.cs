/*
 * Turns randomly picked normal pieces into rainbow pieces. The base Action scans the board through
 * Chosen, picks up to the effect value of distinct cells into xs and x, and then calls Act. Act
 * raises those pieces and starts their jump animation, handing this skill to PieceJump.
 * AfterAnimation lowers the mask, switches every picked cell to rainbow, plays the pickup sound
 * and ends the skill.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class RandomPowerForRainbow : RandomSubSkill
    {
        public override bool Chosen(int i)
        {
            // Only occupied cells in the normal state qualify, so pieces that already have a power
            // or a gimmick state are never converted.
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
        }

        public override void Act(int i)
        {

            // The argument is the effect value, not a cell; the cells to animate come from xs and
            // the count x that Action filled in.
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs, x);      
            SkillAnimationmanager.GetComponent<AnimationManager>().PieceJump(xs, x, this);
           
        }

        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int i = 0; i < x; i++)
            {
				ChangeState (xs [i], PieceManager.PieceState.rainbow);
            }
            AudioManager.PlaySoundEffect(AudioManager.GameSe.rainbowGet);
			FinishSkill();
        }
        public override void FinishSkill()
        {
            // This override replaces the base FinishSkill, so it deletes no particles, and it also
            // clears the launch flag.
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
			SkillManager.skillMana.isSkillLaunch = false;
        }
    }
}
