/*
 * Hits cell-state pieces with a normal or strong particle and runs SkillAction on each once the
 * animation ends. It then chains into "turn_recov" with koukachi. The gimmicks are lifted one by
 * one and lowered together before the actions run, and FinishSkill leaves state handling to the
 * chained skill.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class MochiActionAndTurnRecover : RandomSubSkill
    {
        /// <summary>
        /// Picks the powerfulhit particle over the plain hit for every target.
        /// </summary>
        public bool powerfulHit=false;
        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == PieceManager.PieceState.cell;
        }
        public override void Act(int i)
        {
            if (powerfulHit)
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x,this, ParticleManager.SkillParticle.powerfulhit);
            }
            else
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x,this, ParticleManager.SkillParticle.hit);
            }
        }
        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs,x);
            for (int j = 0; j < x; j++)
            {
               // No null check is made, so every chosen cell must still hold a piece here.
               PieceManager.PieceMap[xs[j]].SkillAction();
            }
            FinishSkill();
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            // Only particles are cleared before control passes to the chained sub-skill with
            // koukachi.
            CallAnotherSubSkill("turn_recov", koukachi);
        }
    }
}
