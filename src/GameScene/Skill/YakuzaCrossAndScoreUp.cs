/*
 * Clears ordinary pieces in a cross around each selected yakuza piece and then runs score_up.
 * GetNumber stores the incoming value in num and returns the full cell count. Act plays the hit
 * particle and, for each entry of xs, marks in DeadPiece the cells in four directions up to the
 * next yakuza. AfterAnimation destroys every marked cell, clears the marks and passes num on.
 * DeadPiece is shared between Act and AfterAnimation, so Act must run first.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class YakuzaCrossAndScoreUp : RandomSubSkill
    {
        /// <summary>
        /// Value handed to GetNumber and later passed to score_up.
        /// </summary>
        int num;
        /// <summary>
        /// One flag per board index; true means the cell is destroyed after the animation.
        /// </summary>
        bool[] DeadPiece = new bool[Grid.height * Grid.width];//消去されるか判定するやつ

        public override bool Chosen(int i)
        {
            return IsTargetPiece(i);
        }

        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);

            for (int n = 0; n < x; n++)
            {

                Debug.Log("pos" + xs[n]);

                //下方向見て
                int checkpos;
                // Indices step by 9 down toward 0, and the walk stops at the first yakuza, so a
                // second yakuza shields what lies beyond it. Example: starting from 40 it visits
                // 31, 22, 13 and 4.
                for (checkpos = xs[n] - 9; checkpos >= 0; checkpos -= 9)
                {
                    if (IsTargetPiece(checkpos))
                    {
                        break;
                    }
                    // Marks are set here and cleared once the marked pieces are destroyed after
                    // the animation.
                    DeadPiece[checkpos] = IsDeletePiece(checkpos);
                }


                //上方向
                for (checkpos = xs[n] + 9; checkpos < Grid.height * Grid.width; checkpos += 9)
                {
                    if (IsTargetPiece(checkpos))
                    {
                        break;
                    }
                    // Assigning instead of OR-ing is harmless because the value depends only on
                    // the cell, so two yakuza reaching the same cell write the same result.
                    DeadPiece[checkpos] = IsDeletePiece(checkpos);
                }

                //左方向
                int finish = xs[n] / Grid.height * Grid.height;//左方向のチェック終点位置

                // Integer division rounds xs[n] down to a multiple of Grid.height, and this walk
                // stays at or above that start.
                for (int l = xs[n] - 1; l >= finish; l--)
                {
                    if (IsTargetPiece(l))
                    {
                        break;
                    }
                    DeadPiece[l] = IsDeletePiece(l);
                }

                //右方向
                finish = xs[n] / Grid.height * Grid.height + 9;//右方向のチェック終点位置

                // The right bound is that same block start plus 9, exclusive, and a yakuza stops
                // the walk early here too.
                for (int r = xs[n] + 1; r < finish; r++)
                {
                    if (IsTargetPiece(r))
                    {
                        break;
                    }
                    DeadPiece[r] = IsDeletePiece(r);
                }
            }
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }

        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();

            // Each flagged cell is destroyed once and reset, which leaves DeadPiece all false for
            // the next activation.
            for (int m = 0; m < Grid.height * Grid.width; m++)
            {
                if (DeadPiece[m])
                {
                    DestroyPiece(m);
                    DeadPiece[m] = false;
                }
            }

            FinishSkill();
        }


        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();

            // num comes from GetNumber, so score_up gets the value requested for this skill, not
            // the number of pieces destroyed.
            CallAnotherSubSkill("score_up", num);
        }

        public override int GetNumber(int n)
        {
            num = n;
            return Grid.width*Grid.height;
        }

        /// <summary>
        /// Cells in state yakuza serve both as targets and as walk stoppers.
        /// </summary>
        bool IsTargetPiece(int pos)
        {
            Piece boss = PieceManager.PieceMap[pos];
            return boss != null && boss.state == PieceManager.PieceState.yakuza;
        }

        /// <summary>
        /// Only the seven listed states are destroyed; other occupied cells are left alone but do
        /// not stop the walk.
        /// </summary>
        bool IsDeletePiece(int pos)
        {
            Piece piece = PieceManager.PieceMap[pos];
            return piece != null && (piece.State == PieceManager.PieceState.normal || piece.State == PieceManager.PieceState.arrowHorizontal || piece.State == PieceManager.PieceState.arrowVertical
                || piece.State == PieceManager.PieceState.bomb || piece.State == PieceManager.PieceState.rainbow || piece.State == PieceManager.PieceState.eviPiece || piece.State == PieceManager.PieceState.dyna);
        }
    }
}
