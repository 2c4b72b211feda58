/*
 * A board piece that counts down two tallies as other gimmicks hit it: sozai[0] for bear_button
 * hits, shown as a number on the piece, and sozai[1] for ribbon hits. When sozai[0] runs out, the
 * piece switches to teddy_bear_comp and the second sprite. When both run out, it becomes
 * hotel_finish with the third sprite and, in PIECE clear mode, lowers the matching target score.
 * SaveDataFukki restores those looks from the saved tallies without particles or any target
 * change.
 */
using GameScene.Manager;
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Object
{
    public class TeddyBear : Gimmick
    {
        /// <summary>
        /// The number display is spawned under the animator in InitProcessInside. It stays null if
        /// the particle or its component is missing, so every use checks it first.
        /// </summary>
        DynaNumRender hotelNum = null;

        /// <summary>
        /// Set once both tallies are used up. After that, GimmickDamage ignores further hits and
        /// HotelUp cannot count the piece toward the target again.
        /// </summary>
        private bool kansei = false;
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            GameObject temp = PieceManager.action.InstantiateParticle(Position, 183, -5, Animator.transform);
            if (temp)
            {
                temp.transform.localPosition = new Vector3(0.3f, -0.255f, -1);
                temp.transform.localScale = new Vector3(0.8f, 0.8f, 1);
                hotelNum = temp.GetComponent<DynaNumRender>();
                if (hotelNum)
                {
                    hotelNum.RenderSpriteNum(sozai[0], false);
                }
            }
        }
        public override void SaveDataFukki()
        {
            // Restoring a finished piece also sets kansei, so a reloaded board cannot score the
            // same piece a second time.
            if (sozai[0] <= 0 && sozai[1] <= 0)
            {
                kansei = true;
                Render.sprite = mySprites[2];
                State = PieceManager.PieceState.hotel_finish;
            }
            else if (sozai[0] <= 0)
            {
                if (hotelNum)
                {
                    hotelNum.Delete();
                }
                State = PieceManager.PieceState.teddy_bear_comp;
                Render.sprite = mySprites[1];
            }

        }

        public override void Damage(int x, int y)
        {
            PlaySound(0, 0);
        }
        public override void GimmickDamage(Piece gim = null)
        {
            // Only button and ribbon pieces count, and never after completion; a null gim counts
            // as neither.
            if (!gim || (gim.State != PieceManager.PieceState.bear_button && gim.State != PieceManager.PieceState.ribbon) || kansei)
            {
                return;
            }

            PieceManager.action.InstantiateParticle(Position, 196, -5);
            if (gim.State == PieceManager.PieceState.ribbon)
            {
                sozai[1]--;
            }
            if (gim.State == PieceManager.PieceState.bear_button)
            {
                sozai[0]--;
            }
            HotelUp();

        }

        void HotelUp()
        {
            if (hotelNum)
            {
                hotelNum.RenderSpriteNum(sozai[0], false);
            }

            // The !kansei test limits the target decrement to one. The tallies can drop below
            // zero, which is why <= is used rather than ==.
            if (sozai[0] <= 0 && sozai[1] <= 0 && !kansei)
            {

                PieceManager.action.InstantiateParticle(Position, 197, -5);
                kansei = true;
                Render.sprite = mySprites[2];
                State = PieceManager.PieceState.hotel_finish;
                IncreaseTarget();
            }
            if (kansei)
            {
                return;
            }

            // Buttons are done but ribbons remain; e.g. sozai[0] 0 and sozai[1] 2 give
            // teddy_bear_comp and remove the counter.
            if (sozai[0] < 1)
            {
                if (hotelNum)
                {
                    hotelNum.Delete();
                }

                State = PieceManager.PieceState.teddy_bear_comp;
                Render.sprite = mySprites[1];
            }
        }


        void ActiveStar()
        {
            // Hits up to 81 random ribbon pieces, passing this piece's container as the source.
            List<Piece> pieces = PieceManager.GetRandomPiece(PieceManager.PieceState.ribbon, 81, false);
            for (int i = 0; i < pieces.Count; i++)
            {
                if (pieces[i])
                {
                    pieces[i].GimmickDamage(Container);
                }
            }
        }

        void IncreaseTarget()
        {
            // Only PIECE clear mode tracks targets. The first target whose targetID equals this Id
            // loses one, and the win check runs.
            if (GameManager.action._clearType == GameManager.ClearType.PIECE)
            {
                for (int i = 0; i < GameManager.action.TargetScores.Length; i++)
                {
                    if (Id == GameManager.action.TargetScores[i].targetID)
                    {
                        GameManager.action.TargetScores[i].SubstructVal(1);
                        GameManager.action.ClearJudgement();
                        break;
                    }
                }
            }
        }
    }

}
