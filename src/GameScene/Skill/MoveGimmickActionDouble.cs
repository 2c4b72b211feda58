using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    /// <summary>
    /// Triggers SkillAction on randomly chosen pieces in either State or State2.
    /// </summary>
    public class MoveGimmickActionDouble : RandomSubSkill
    {

        public PieceManager.PieceState State;
        public PieceManager.PieceState State2;

        public bool powerfulHit = false;
        public override bool Chosen(int i)
        {
            // && binds tighter than ||, so each null check guards its own state test.
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == State||
                   PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == State2;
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
                PieceManager.PieceMap[xs[j]].SkillAction();
            }
            FinishSkill();
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
    }
}
