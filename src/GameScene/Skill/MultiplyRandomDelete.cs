/*
 * Destroys randomly chosen cells in any of six deletable states, with the count derived from
 * EffectValue and PowerType. An EffectValue of 0 interrupts the skill. Otherwise cells are picked
 * and flashed, then destroyed through DestroyPiece before pieces drop.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 倍率付きランダム削除するスキル - MultiplyRandomDelete
    /// </summary>
    public class MultiplyRandomDelete : SubSkill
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
            // Only normal, horizontal and vertical arrow, bomb, rainbow and eviPiece cells
            // qualify; other states are never picked.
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

            int SelectPiece = EffectValue;

            // そもそも効果値が0の場合は不発にさせる
            if (SelectPiece == 0)
            {
                // DeletePiece is reset to an empty array, so no cells from an earlier activation
                // remain.
                DeletePiece = new int[0];
                this.SkillInterruption();
                return;
            }

            if(PowerType == TargetType.Origin)
            {
                // The cast truncates: EffectValue 5 with MultiplyNum 0.5 gives 2.
                SelectPiece = (int)(SelectPiece * MultiplyNum);
            }

            // 消すマスを、消す数キャラの属性で掛ける(以下クレイジーダイヤモンドなど)
            if (PowerType == TargetType.Attribute)
            {
                // A result of 0 from NumOfAttribute still deletes one cell; otherwise the count is
                // EffectValue times it, e.g. 3 × 2 = 6.
                int TypeNum = this.NumOfAttribute(attribute);
                if (TypeNum == 0)
                {
                    SelectPiece = 1;
                }
                else
                {
                    SelectPiece *= TypeNum;
                }
            }

            DeletePiece = RandomSelect(ValidPiece, SelectPiece);

            ParticlePlay(DeletePiece, ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            for (int i = 0; i < DeletePiece.Length; i++)
            {
                DestroyPiece(DeletePiece[i]);
            }

            float InterbalTime = 0.38f;

            PieceManager.action.DropPiece(InterbalTime);
        }
    }
}
