/*
 * Turns randomly chosen normal cells into evi pieces of rank 1, 2 or 3 after a flash effect.
 * BeginAction picks EffectValue cells that pass Chosen. ParticleAfter ranks each picked cell from
 * the three weights, keeps its type, and then lets pieces drop.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// エビを作成するスキル - EviCreste
    /// </summary>
    public class EviCreate : SubSkill
    {
        // 作成するエビの確率
        [SerializeField]
        int BronzEviRatio;
        [SerializeField]
        int SilverEviRatio;
        [SerializeField]
        int GoldEviRatio;

        /// <summary>
        /// Filled in BeginAction and read again in ParticleAfter.
        /// </summary>
        int[] ChangePiece; //作成対象のマス1

        // スキルで変化するマスの属性を指定
        public bool Chosen(Piece piece)
        {
            if(piece == null)
            {
                return false;
            }
            return (piece.State == PieceManager.PieceState.normal);
        }

        protected override void BeginAction()
        {
            int[] ValidPiece = NominationFiltering(Chosen);

            int PiecePower = EffectValue;

            ChangePiece = RandomSelect(ValidPiece, PiecePower);

            ParticlePlay(ChangePiece, ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            // When exactly one weight is nonzero, its rank is used for every cell; EviRank stays 0
            // when two or more weights are nonzero, and then each cell is rolled.
            int EviRank = 0;
            if (BronzEviRatio == 0)
            {
                if(SilverEviRatio == 0)
                {
                    if (GoldEviRatio == 0)
                    {
                        // All three weights are zero: nothing changes and DropPiece is not called.
                        return;
                    } else
                    {
                        EviRank = 3;
                    }
                } else if (GoldEviRatio == 0)
                {
                    EviRank = 2;
                }
            }else if (SilverEviRatio == 0)
            {
                if (GoldEviRatio == 0)
                {
                    EviRank = 1;
                }
            }

            for (int i = 0; i < ChangePiece.Length; i++)
            {
                if (EviRank != 0)
                {
                    // The piece keeps its current Type; only its state and rank change.
                    PieceManager.PieceMap[ChangePiece[i]].ChangeState(PieceManager.PieceState.eviPiece, PieceManager.PieceMap[ChangePiece[i]].Type, EviRank);
                }
                else
                {
                    // Integer Range excludes the upper bound; with weights 5, 3 and 2, a roll of
                    // 0–4 gives rank 1, 5–7 rank 2 and 8–9 rank 3.
                    int tempRandam = UnityEngine.Random.Range(0, BronzEviRatio + SilverEviRatio + GoldEviRatio);

                    if (tempRandam < BronzEviRatio)
                    {
                        PieceManager.PieceMap[ChangePiece[i]].ChangeState(PieceManager.PieceState.eviPiece, PieceManager.PieceMap[ChangePiece[i]].Type, 1);
                    }
                    else
                    {
                        tempRandam -= BronzEviRatio;

                        if (tempRandam < SilverEviRatio)
                        {
                            PieceManager.PieceMap[ChangePiece[i]].ChangeState(PieceManager.PieceState.eviPiece, PieceManager.PieceMap[ChangePiece[i]].Type, 2);
                        }
                        else
                        {
                            PieceManager.PieceMap[ChangePiece[i]].ChangeState(PieceManager.PieceState.eviPiece, PieceManager.PieceMap[ChangePiece[i]].Type, 3);
                        }
                    }

                }
            }
            float InterbalTime = 0.38f;

            PieceManager.action.DropPiece(InterbalTime);
        }
    }
}
