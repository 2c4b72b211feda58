/*
 * Recolours randomly picked pieces of type From1 or From2 to type To. Act raises them all and
 * plays hit particles, and each piece is switched through the base ChangeState when its own
 * particle ends. AfterAnimation lowers them and runs RuleCheck on every piece still present, then
 * clears the particles and resumes play.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill

{
    public class ChangePieceType : RandomSubSkill
    {

        public PieceManager.PieceType From1;

        public PieceManager.PieceType From2;

        public PieceManager.PieceType To;

        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].Type == From1 || PieceManager.PieceMap[i].Type == From2);
        }

        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs, x);
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            // The change happens per piece as its animation ends, so RuleCheck in AfterAnimation
            // sees the new type on every piece.
            ChangeState(xs[i], To);
        }

        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int i = 0; i < x; i++)
            {
                // A position can be empty by the time the whole animation ends, so the null check
                // guards RuleCheck.
                if (PieceManager.PieceMap[xs[i]] != null)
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
