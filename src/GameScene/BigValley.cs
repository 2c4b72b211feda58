/*
 * Places a centre valley piece and up to two side pieces, valley_l and valley_r, on neighbouring
 * cells. When Acquisition is 0 they go to y - 1 and y + 1; otherwise the piece turns -90 degrees
 * and they go to x - 1 and x + 1. Each side is created only inside the board, where the cell is
 * empty or holds no Gimmick. sozai[0] counts EndOfTurn calls and removes all pieces at 3.
 * SkillDamage(int) and SkillDelete remove them at once, while the other damage entries do nothing.
 */
using GameScene.Manager;
using GameScene.Utility;
using UnityEngine;

namespace GameScene
{
    namespace Object
    {

        public class BigValley : Gimmick
        {
            /// <summary>
            /// up marks that valley_r was placed and dw that valley_l was placed; CheckImage uses
            /// them to pick the end sprite.
            /// </summary>
            bool up;
            bool dw;
            /// <summary>
            /// Index 0 holds valley_l and index 1 holds valley_r; either stays null when its cell
            /// was unavailable.
            /// </summary>
            Piece[] vally = new Piece[2];

            //フォルト生成時に親：動作を変更
            public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
            {
                if (Acquisition == 0) Skill0();
                else
                {
                    // Rotated before Skill1 so that the side pieces, which copy this rotation,
                    // turn too.
                    Animator.transform.Rotate(new Vector3(0, 0, -90));
                    Skill1();
                }
            }

            public override void SaveDataFukki()
            {

            }


            public override void SkillDamage()
            {

            }
            public override void SkillDamage(int num)
            {
                DeleteVally();
            }
            public override void SkillDelete()
            {
                DeleteVally();
            }
            public override void PowerDamage(PieceManager.PieceState powerState)
            {

            }

            public override void GimmickDamage(Piece gim = null)
            {

            }
            public override void Damage(int x, int y)
            {

            }
            public override void BeginOfTurn()
            {
            }

            public override void EndOfTurn()
            {
                sozai[0]++;
                // Counting from 0, the first two turn ends keep the valley and the third removes
                // it.
                if (sozai[0] >= 3)
                {
                    DeleteVally();
                }
            }


            void DeleteVally()
            {

                // Each side is checked because either may not have been created.
                if (vally[0])
                {
                    PieceManager.action.InstantiateParticle(vally[0].Position, 201, -5);
                    vally[0].ScaleAndDestroy();
                }
                if (vally[1])
                {
                    PieceManager.action.InstantiateParticle(vally[1].Position, 201, -5);
                    vally[1].ScaleAndDestroy();
                }
                PieceManager.action.InstantiateParticle(Position, 201, -5);
                Container.ScaleAndDestroy();
            }
            void Skill0()
            {
                PieceManager.action.InstantiateParticle(Position, 200, -5);
                if ((int)LastPos.y > 0)
                {
                    // Row-major index x * Witdh + y; with LastPos (2, 5) the lower neighbour is 2
                    // * Witdh + 4.
                    int i = (int)LastPos.x * Witdh + (int)LastPos.y - 1;
                    Piece l = PieceManager.PieceMap[i];
                    // A cell holding a non-Gimmick piece is still accepted; RegenGim is given its
                    // index.
                    if (!l || (l && l.pieceClass != PieceManager.PieceClass.Gimmick))
                    {
                        PieceManager.action.InstantiateParticle(new Vector3(LastPos.x, LastPos.y - 1), 200, -5);
                        vally[0] = PieceManager.RegenGim(PieceManager.SummonType.valley_l, i);
                        vally[0].transform.localRotation = Animator.transform.localRotation;
                        dw = true;
                    }
                }
                if ((int)LastPos.y < 8)
                {
                    int i = (int)LastPos.x * Witdh + (int)LastPos.y + 1;
                    Piece r = PieceManager.PieceMap[i];
                    if (!r || (r && r.pieceClass != PieceManager.PieceClass.Gimmick))
                    {
                        PieceManager.action.InstantiateParticle(new Vector3(LastPos.x, LastPos.y + 1), 200, -5);
                        vally[1] = PieceManager.RegenGim(PieceManager.SummonType.valley_r, i);
                        vally[1].transform.localRotation = Animator.transform.localRotation;
                        up = true;
                    }
                }
                // If at least one side was not placed, the centre sprite changes.
                if (!up || !dw) CheckImage();
            }

            void Skill1()
            {
                PieceManager.action.InstantiateParticle(Position, 200, -5);
                if ((int)LastPos.x > 0)
                {
                    int i = ((int)LastPos.x - 1) * Witdh + (int)LastPos.y;
                    Piece l = PieceManager.PieceMap[i];
                    if (!l || (l && l.pieceClass != PieceManager.PieceClass.Gimmick))
                    {
                        PieceManager.action.InstantiateParticle(new Vector3(LastPos.x - 1, LastPos.y), 200, -5);
                        vally[0] = PieceManager.RegenGim(PieceManager.SummonType.valley_l, i);
                        vally[0].transform.localRotation = Animator.transform.localRotation;
                        dw = true;
                    }
                }
                // x must stay below 8 so that x + 1 is at most 8.
                if ((int)LastPos.x < 8)
                {
                    int i = ((int)LastPos.x + 1) * Witdh + (int)LastPos.y;
                    Piece r = PieceManager.PieceMap[i];
                    if (!r || (r && r.pieceClass != PieceManager.PieceClass.Gimmick))
                    {
                        PieceManager.action.InstantiateParticle(new Vector3(LastPos.x + 1, LastPos.y), 200, -5);
                        vally[1] = PieceManager.RegenGim(PieceManager.SummonType.valley_r, i);
                        vally[1].transform.localRotation = Animator.transform.localRotation;
                        up = true;
                    }
                }
                if (!up || !dw) CheckImage();
            }
            void CheckImage()
            {
                // The absent valley_r is checked first, so when both sides are absent sprite 1 is
                // used.
                if (!up)
                {
                    Render.sprite = mySprites[1];
                }
                else if (!dw)
                {
                    Render.sprite = mySprites[2];
                }
            }
        }

    }
}
