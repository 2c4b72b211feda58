/*
 * Damages every chosen piece in State, showing a normal or strong particle. The gimmicks are
 * lifted one by one and lowered together, and then each one that still exists takes SkillDamage. A
 * frozen_piece also gets a RuleCheck straight after its damage. Once done, the game returns to
 * Playing with particles cleared and the mask hidden.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class MoveGimmickDamage : RandomSubSkill
    {

        /// <summary>
        /// The state a cell must have to be chosen.
        /// </summary>
        public PieceManager.PieceState State;

        /// <summary>
        /// When true, the powerfulhit particle is used instead of the plain hit.
        /// </summary>
        public bool powerfulHit = false;
        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == State;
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
                var p=PieceManager.PieceMap[xs[j]];
                // RuleCheck follows only for frozen_piece, and only after SkillDamage has been
                // applied to it.
                if (p&&p.State==PieceManager.PieceState.frozen_piece)
                {
                    p.SkillDamage();
                    p.RuleCheck();
                }
                else if (p)
                {
                    p.SkillDamage();
                }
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
