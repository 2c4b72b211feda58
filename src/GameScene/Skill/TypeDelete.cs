/*
 * Destroys randomly chosen pieces of a given type. Chosen picks non-empty cells whose Type equals
 * the State field, and each piece is lifted above the mask as its hit animation ends.
 * AfterAnimation lowers the mask, destroys the pieces still present, drops the board and returns
 * to Playing.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class TypeDelete : RandomSubSkill
    {
        public PieceManager.PieceType State;//消したいブロックのタイプ

        public override bool Chosen(int i)
        {

            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].Type == State;
        }


        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }

        public override void AfterAnimation()
        {

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();

            for (int i = 0; i < x; i++)
            {
                // Cells emptied since selection are skipped.
                if (PieceManager.PieceMap[xs[i]])
                {
                    PieceManager.PieceMap[xs[i]].Destory(false, false, false, false);
                }
            }

            // The drop runs once after all destructions, not once per piece.
            PieceManager.action.DropPiece(0.38f);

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
