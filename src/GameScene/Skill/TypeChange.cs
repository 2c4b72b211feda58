/*
 * Changes randomly picked pieces of type From to type To. Chosen selects cells whose piece has
 * type From. Act raises all selected pieces above the mask at once and plays the hit particle.
 * Each piece's type changes as its own animation ends, and AfterAnimation lowers the mask, calls
 * RuleCheck on every piece still present and returns to Playing.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class TypeChange : RandomSubSkill
    {
        public PieceManager.PieceType From;//変更する対象の駒のタイプ
        public PieceManager.PieceType To;//変更先のタイプ

        public override bool Chosen(int i)
        {

            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].Type == From;
        }

        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs,x);
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            // The type changes as each piece's animation ends, so the board updates one piece at a
            // time.
            ChangeState(xs[i],To);
        }

        public override void AfterAnimation()
        {

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            // RuleCheck waits until every change is done, so each check sees the final types.
            for(int i = 0; i < x; i++)
            {
                if(PieceManager.PieceMap[xs[i]]!=null)
                {
                    PieceManager.PieceMap[xs[i]].RuleCheck();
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
