/*
 * Shakes every arrow, bomb and rainbow piece and then destroys them all, refilling the board once
 * afterwards. Chosen selects by State, while AfterAnimation checks powerType to decide whether a
 * rainbow power is fired before a piece is removed. DropPiece runs only after the whole loop, so
 * falling pieces never fill cells that are still being cleared.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class LaunchPowerPieces : RandomSubSkill {

        /// <summary>
        /// Accepts any of four states: arrowHorizontal, arrowVertical, bomb and rainbow.
        /// </summary>
        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].State==PieceManager.PieceState.arrowHorizontal||
                   PieceManager.PieceMap[i].State==PieceManager.PieceState.arrowVertical||
                   PieceManager.PieceMap[i].State==PieceManager.PieceState.bomb||
                   PieceManager.PieceMap[i].State==PieceManager.PieceState.rainbow
                   );
        }
        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<AnimationManager>().PieceShakeSkill(xs, x,this);
        }
        public override void AfterEachAnimation(int i)
        {
            // Here i is used directly as a cell index, and -1 means there is nothing to lift.
            if (i != -1)
            {
                SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(i);
            }
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int j = 0; j < x; j++)
            {
                var p=PieceManager.PieceMap[xs[j]];
                if (p.powerType == PieceManager.PowerType.rainbow)
                {
                    // Random.Range on ints excludes the upper bound, so the colour lies in 0 to
                    // PieceLimit - 1; with PieceLimit 5 it is one of 0 to 4.
                    var temp = Random.Range(0, StageManager.PieceLimit);
                    // The rainbow power starts from this skill object's own position, not from the
                    // piece's cell.
                    PieceManager.action.PowerProcess(PieceManager.PowerType.rainbow, transform.position,
                        (PieceManager.PieceType) temp, false, null);
                }
                
                
                // The piece is removed after any rainbow effect has been started from it.
                p.Destory(false,false,false,false);
            }
            
            // Called once after every destroy so the board refills in one pass.
            PieceManager.action.DropPiece(0.38f);
            FinishSkill();
        }
        /// <summary>
        /// Unlike its siblings, this FinishSkill does not clear particles, because Act only used a
        /// shake animation.
        /// </summary>
        public override void FinishSkill()
        {
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
    }
}
