/*
 * Turns randomly picked normal pieces into initiating bombs and then destroys them. Act starts a
 * shake, and each per-piece callback changes that piece to a bomb with powerType initiatingBomb
 * and raises it. AfterAnimation lowers the pieces, destroys every pick and drops the board.
 * FinishSkill resumes play and hides the mask.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill

{
    public class Cracker : RandomSubSkill
    {

        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
        }

        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<AnimationManager>().PieceShakeSkill(xs, x, this);
        }

        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int i = 0; i < x; i++)
            {
                DestroyPiece(xs[i]);
            }
            PieceManager.action.DropPiece(0.38f);
            FinishSkill();
        }

        public override void FinishSkill()
        {
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }

        public override void AfterEachAnimation(int i)
        {
            // i is a board position supplied by the shake animation, not an index into xs; -1 is
            // skipped.
            if (i != -1)
            {
                PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.bomb, 1);
                PieceManager.PieceMap[i].powerType = PieceManager.PowerType.initiatingBomb;
                SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(i);
            }
        }
    }
}
