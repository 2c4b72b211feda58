/*
 * Makes every piece in the configured State shake, then sets each one waiting. Act stores its
 * argument in n and starts the shake animation over the chosen cells. Each step lifts one gimmick
 * and calls SkillWait(n) on it. The finish hands n on to the "turn_revovery" sub-skill, returns
 * the game to Playing and clears the skill-launch flag.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class GimmickWaitNumAndRecover : RandomSubSkill {

        public PieceManager.PieceState State;

        /// <summary>
        /// The value passed to Act, kept so that the later callbacks can reuse it for SkillWait and
        /// for the chained sub-skill.
        /// </summary>
        int n;
        
        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == State;
        }
        public override void Act(int i)
        {
            n = i;
            SkillAnimationmanager.GetComponent<AnimationManager>().GimmickShakeSkill(xs, x,this);
        }
        /// <summary>
        /// Returns the full board size whatever n is, so the number requested covers every cell.
        /// </summary>
        public override int GetNumber(int n)
        {
            return Grid.width * Grid.height;
        }
        public override void AfterEachAnimation(int i)
        {
            // Here i is a cell index, not a position in xs, and -1 means there is no cell to
            // handle.
            if (i != -1)
            {
                SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(i);
                var p = PieceManager.PieceMap[i];
                // The piece may be gone by this point, so SkillWait runs only if the cell is still
                // occupied.
                if (p)
                {
                    p.SkillWait(n);
                }
            }
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs,x);
            FinishSkill();
        }
        public override void FinishSkill()
        {
            // The chained sub-skill is called first, before particles are cleared and the launch
            // flag is reset.
            CallAnotherSubSkill("turn_revovery", n);
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
            SkillManager.skillMana.isSkillLaunch = false;
        }
    }
}
