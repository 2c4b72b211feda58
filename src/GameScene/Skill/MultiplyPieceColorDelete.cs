/*
 * Destroys randomly chosen cells whose colour is in TargetPieceColor, with the count derived from
 * EffectValue and PowerType. BeginAction interrupts the skill when EffectValue is 0; otherwise it
 * scales the count, picks cells and flashes them. ParticleAfter destroys each one through
 * DestroyPiece and drops pieces.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 倍率付き指定マス属性削除スキル
    /// </summary>
    public class MultiplyPieceColorDelete : SubSkill
    {
        /// <summary>
        /// 指定数-対象-
        /// </summary>
        public enum TargetType
        {
            Origin,
            Attribute,
        }

        int[] DeletePiece;
        // 消すマス色
        [SerializeField]
        List<PieceManager.PieceType> TargetPieceColor;
        // 消す数
        public TargetType PowerType = TargetType.Origin;
        // 倍率
        [HideInInspector]
        public float MultiplyNum;
        // マス属性
        [HideInInspector]
        public StageManager.Aff attribute;

        // ノーマルマス以外は削除不可
        public bool Chosen(Piece piece)
        {
            // A cell qualifies only if its colour matches and its state is normal, a horizontal or
            // vertical arrow, bomb, rainbow or eviPiece.
            if (!TargetPieceColor.Contains(piece.type))
            {
                return false;
            }

            // 他の属性のマスは除外
            if (piece.State == PieceManager.PieceState.normal || piece.State == PieceManager.PieceState.arrowHorizontal || piece.State == PieceManager.PieceState.arrowVertical
                || piece.State == PieceManager.PieceState.bomb || piece.State == PieceManager.PieceState.rainbow || piece.State == PieceManager.PieceState.eviPiece)
            {
                return true;
            }

            return false;
        }

        protected override void BeginAction()
        {
            int[] ValidPiece = NominationFiltering(Chosen);
            int SelectPiecePower = EffectValue;

            // そもそも効果値が0の場合は不発にさせる
            if(SelectPiecePower == 0)
            {
                // DeletePiece is reset to an empty array, so no cells from an earlier activation
                // remain.
                DeletePiece = new int[0];
                this.SkillInterruption();
                return;
            }

            if(PowerType == TargetType.Origin)
            {
                // The cast truncates: EffectValue 3 with MultiplyNum 1.5 gives 4.
                SelectPiecePower = (int)(SelectPiecePower * MultiplyNum);
            }

            // 消すマスを、消す数キャラの属性で掛ける(以下クレイジーダイヤモンドなど)
            if(PowerType == TargetType.Attribute)
            {
                // A result of 0 from NumOfAttribute gives exactly one cell whatever EffectValue
                // is; otherwise EffectValue is multiplied by it, e.g. 2 × 3 = 6.
                int TypeNum = this.NumOfAttribute(attribute);
                if (TypeNum == 0)
                {
                    SelectPiecePower = 1;
                }
                else
                {
                    SelectPiecePower *= TypeNum;
                }
                
            }

            DeletePiece = RandomSelect(ValidPiece, SelectPiecePower);

            ParticlePlay(DeletePiece, ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            for (int i = 0; i < DeletePiece.Length; i++)
            {
                DestroyPiece(DeletePiece[i]);
            }

            PieceManager.action.DropPiece(0.38f);
        }
    }
}
