/*
 * Turns normal pieces into arrow pieces and then destroys them. Act passes xs, x and this skill to
 * the AnimationManager shake. AfterEachAnimation turns the piece at the given index into a
 * horizontal or vertical arrow and raises it above the mask. AfterAnimation resets every piece's
 * order, destroys the pieces, drops the board and restores play.
 */
using System;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class ArrowCracker : RandomSubSkill
	{
		public ArrowCracker()
		{
		}


        #region SubSkillStep
        public override bool Chosen(int i)
        {
            // Only pieces in the normal state pass, so arrows, bombs and other specials are
            // rejected here.
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
        }
         public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<AnimationManager>().PieceShakeSkill(xs,x,this);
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
            if (i != -1)
            {
                // Random.Range with int bounds excludes the upper bound, so 0 and 1 each come up
                // about half the time.
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.arrowHorizontal, PieceManager.PieceMap[i].Type,1);
                }
                else
                {
                    PieceManager.PieceMap[i].ChangeState(PieceManager.PieceState.arrowVertical, PieceManager.PieceMap[i].Type, 1);
                }
                SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(i);
            }
        }
        #endregion SubSkillStep
    }
}
