/*
 * Moves randomly chosen normal cells by MoveValue. BeginAction picks EffectValue or
 * OriginTargetNumber of them and flashes them. ParticleAfter starts each piece's move and then
 * drops pieces.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 通常のマピを移動させるスキル
    /// </summary>
    public class MovementPiece : SubSkill
    {
        /// <summary>
        /// 指定数-対象-
        /// </summary>
        public enum TargetType
        {
            EffectPower,
            Origin,
        }

        // 移動量(eg.1-上移動 / -1-下移動)
        public int MoveValue = 1;
        // 指定数
        public TargetType targetType = TargetType.EffectPower;
        /// <summary>
        /// NonSerialized keeps this out of Unity serialization, so it stays 0 unless it is assigned
        /// at run time.
        /// </summary>
        [System.NonSerialized]
        public int OriginTargetNumber;

        int[] TargetPiece; //移動対象マス

        public bool Chosen(Piece piece)
        {
            return (piece.State == PieceManager.PieceState.normal);
        }

        protected override void BeginAction()
        {
            int[] ValidPiece = NominationFiltering(Chosen);

            int TargetPower = EffectValue;

            if(targetType == TargetType.Origin)
            {
                TargetPower = OriginTargetNumber;
            }

            TargetPiece = RandomSelect(ValidPiece, TargetPower);

            ParticlePlay(TargetPiece, ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            for (int i = 0; i < TargetPiece.Length; i++)
            {
                Piece piece = PieceManager.PieceMap[TargetPiece[i]];
                if(piece != null){
                    // 透明なパーティクルを作成して画像が消えないようにする
                    PieceManager.action.InstantiateParticle(piece.Position, 294, -5f, null);
                    // Every piece's move starts inside the loop, and DropPiece is called once
                    // after the loop with a 0.38 interval.
                    piece.theOne.StartPieceMove(MoveValue, 0.35f);
                }
            }

            float InterbalTime = 0.38f;

            PieceManager.action.DropPiece(InterbalTime);
        }
    }
}
