/*
 * Turns randomly picked pieces whose State equals From1 into state To. Act raises them all and
 * plays hit particles. Each finished animation switches a piece through the base ChangeState.
 * AfterAnimation lowers them, sets state To again with a random type and runs RuleCheck on each.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill

{

    public class ChangeGimmickPieceToPiece : RandomSubSkill
    {

        public PieceManager.PieceState From1;

        public PieceManager.PieceState To;

        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == From1;
        }

        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs, x);
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            // Changes the piece as soon as its own particle ends, before the whole set finishes.
            ChangeState(xs[i], To);
        }

        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int i = 0; i < x; i++)
            {
                Piece piece = PieceManager.PieceMap[xs[i]];
                // Random.Range(1, PieceLimit) yields types 1 to PieceLimit - 1; RuleCheck then
                // runs on the piece in its new state.
                piece.ChangeState(To, (PieceManager.PieceType)Random.Range(1, StageManager.PieceLimit), 1);
                piece.RuleCheck();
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
