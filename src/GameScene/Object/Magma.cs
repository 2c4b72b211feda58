/*
 * Runs lava that spreads across the board: at the end of each turn one magma piece turns one
 * neighbouring cell into magma, either by converting a piece or by spawning one in an empty cell.
 * A static flag makes only the first magma instance to reach EndOfTurn do the spreading. The
 * spreading stops once every occupied cell in the 7×7 area is magma. On creation it plays a
 * feed-in animation and particle and stays Moving until a coroutine sets it Ready 0.45 s later.
 * SkillWait greys it out and skips spreading until its counter runs down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;

namespace GameScene.Object
{
    public class Magma : Gimmick
    {
        /// <summary>
        /// Static, so it is shared by all Magma instances; BeginOfTurn clears it and the first
        /// EndOfTurn sets it.
        /// </summary>
        static bool decisionMagma;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.runCortian(init_coroutine);
           
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(11);

            Animator.SetTrigger("FeedIn");
            Situation = PieceManager.PieceSituation.Moving;
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5.0f, null);
        }

        public override void SkillDelete()
        {
            Delete();
        }

        public override void SkillWait(int num)
        {
            sozai[4] = num;
            AudioManager.PlaySoundEffect(AudioManager.GameSe.water_lock, 1f);
            Render.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            Debug.Log("magma wait" + sozai[4]);
        }

        public override void BeginOfTurn()
        {
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }

            decisionMagma = false;

            if (sozai[4] > 0)
            {
                // Counts the wait down once per turn. While it is above zero, EndOfTurn returns
                // before spreading.
                sozai[4]--;

                if (sozai[4] < 0)
                {
                    sozai[4] = 0;
                }

                if (sozai[4] != 0)
                {
                    return;
                }
                else
                {
                    Render.color = new Color(255f, 255f, 255f, 255f);
                }
            }
        }
        public override void EndOfTurn()
        {

            if (sozai[4] > 0)
            {
                return;
            }

            if (decisionMagma)
            {
                return;
            }

            decisionMagma = true;

            // If everything on the board is already magma, nothing is left to convert.
            if (CheckMagmaLimit())
            {
                return;
            }

            MagmaUp();
        }

        private void MagmaUp()
        {
            Vector3 currentPos = new Vector3();
            Vector3 dir = new Vector3();

            List<Piece> foundPieces = PieceManager.GetRandomPiece(this.State, 81, true, 6); //81超全部選中

            for (int i = 0; i < foundPieces.Count; i++)
            {
                currentPos = foundPieces[i].LastPos;

                // Each magma piece tries one random neighbour only. If that neighbour is out of
                // bounds or cannot be converted, the next magma piece is tried.
                int rand = Random.Range(0, 4);

                if (rand == 0) dir = currentPos + Vector3.left;
                if (rand == 1) dir = currentPos + Vector3.right;
                if (rand == 2) dir = currentPos + Vector3.up;
                if (rand == 3) dir = currentPos + Vector3.down;

                int currentPosX = (int)dir.x;
                int currentPosY = (int)dir.y;

                if (currentPosX >= 0 && currentPosY >= 0 && currentPosY < 7 && currentPosX < Witdh)
                {
                    Piece p = PieceManager.PieceMap[currentPosX * Grid.Width + currentPosY];

                    // Only Ready pieces that are not magma, crack or a boss are converted, by
                    // reloading them with this piece's data.
                    if (p && p.situation == PieceManager.PieceSituation.Ready && p.state != PieceManager.PieceState.magma && p.state != PieceManager.PieceState.crack && !p.isBoss)
                    {
                        p.ChooseClass(p.Position, PieceDataManager.GetPieceData(this.Id));

                        // Returning after the first success limits spreading to at most one cell
                        // per turn.
                        return;
                    }
                    else if (!p)
                    {
                        PieceManager.action.PieceInstantiate(currentPosX, currentPosY, null, this.Id);

                        return;
                    }
                }
            }
        }

        IEnumerator init_coroutine()
        {
            yield return new WaitForSeconds(0.15f);
            yield return new WaitForSeconds(0.3f);

            if (GameManager.action.PuzzleScore > 0)
            {
               PlaySound(0, 0);
            }

            if (Situation == PieceManager.PieceSituation.Moving) 
            { 
                Situation = PieceManager.PieceSituation.Ready; 
            }
        }

        private bool CheckMagmaLimit() //檢查是否達上限
        {
            int wid = Grid.Width;

            for (int y = 0; y < 7; y++)
            {
                for (int x = 0; x < 7; x++)
                {
                    // Returns false at the first occupied cell with a different state. Empty cells
                    // are ignored, so an area with only magma and gaps counts as full.
                    if (PieceManager.PieceMap[y * wid + x] && PieceManager.PieceMap[y * wid + x].state != this.State) 
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void Delete()
        {
            PieceManager.action.InstantiateParticle(Position, Pa[1], -5.0f, null);
            PlaySound(0, 1);
            Container.ScaleAndDestroy(false, false, 0.3f);
        }
    }
}
