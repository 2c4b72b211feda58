/*
 * Damages heart-bomb pieces whose hp is exactly 2. The chosen cells receive a hit particle and are
 * lifted one by one above the mask. AfterAnimation lowers them and calls SkillDamage on each.
 * FinishSkill then clears particles, returns to Playing, hides the mask and clears the
 * skill-launch flag.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class HeartBombOn : RandomSubSkill
    {

        public override bool Chosen(int i)
        {
            var p=PieceManager.PieceMap[i];
            // Both the heartBomb state and hp == 2 are required; a heart bomb with any other hp is
            // never chosen.
            if (p && p.State == PieceManager.PieceState.heartBomb&&p.hp==2)
            return true;
            return false;
        }
        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x,this, ParticleManager.SkillParticle.hit);
        }
        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int j = 0; j < x; j++)
            {
                // No null check is made here, so each chosen cell must still hold its piece when
                // the animation ends.
                PieceManager.PieceMap[xs[j]].SkillDamage();
            }
            FinishSkill();
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
            SkillManager.skillMana.isSkillLaunch = false;
        }
    }
    
}
