/*
 * Shuffles the board through SupportManager behind a screen fade. Action fades in. The first
 * AfterAnimation starts the fade-out and a 10-frame countdown, after which Update calls
 * SupportManager.support.Shuffle(true). The second AfterAnimation resets the mask, finishes the
 * skill and clears the launch flag.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;



namespace GameScene.Skill
{
   public class ShuffleW : SubSkill
    {
        /// <summary>
        /// 0 before the first AfterAnimation and 1 after it, choosing which branch runs.
        /// </summary>
        int k;
        /// <summary>
        /// Frames left before the shuffle; counting stops at 0.
        /// </summary>
        int count;
        void Update()
        {
            if (count > 0)
            {
                count--;
                if (count == 0)
                {
					SupportManager.support.Shuffle(true);
                }
            }
        }

        public override void Action(int num)
        {
            k = 0;
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().FadeIn(this);
        }
        
        public override void AfterAnimation()
        {
            if (k == 0)
            {
                SkillAnimationmanager.GetComponent<ScreenMaskManager>().FadeOut(this);
                count = 10;
                k++;
            }
            else
            {

                SkillAnimationmanager.GetComponent<ScreenMaskManager>().init();
                FinishSkill();
				// The launch flag is cleared only after the game is back to Playing.
				SkillManager.skillMana.isSkillLaunch = false;
			}
        }



        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
            GameManager.SetState(GameState.Playing);
        }
    }
}
