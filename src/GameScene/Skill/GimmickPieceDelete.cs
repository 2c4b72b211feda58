/*
 * Deletes randomly chosen cells whose state is in TargetPiece. BeginAction sizes and picks the set
 * and flashes it. ParticleAfter deletes each piece still present and calls DropPieceW, which,
 * unlike the other delete skills here, takes no interval.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 選ばれたマピを消すスキル - GimmickPieceDelete
    /// </summary>
    public class GimmickPieceDelete : SubSkill
    {
        /// <summary>
        /// 指定数-対象-
        /// </summary>
        public enum TargetType
        {
            EffectPower,
            All,
            Origin,
        }
        // 破壊するマスの属性を指定
        [SerializeField]
        List<PieceManager.PieceState> TargetPiece;
        [Space(15)]
        // 指定数(99でAll)
        public TargetType targetType = TargetType.EffectPower;
        [HideInInspector]
        public int OriginTargetNumber;

        int[] DeletePiece; //選んだマス

        public bool Chosen(Piece piece)
        {
            if(piece == null)
            {
                return false;
            }
            return (TargetPiece.Contains(piece.State));
        }

        protected override void BeginAction()
        {
            int[] ValidPiece = NominationFiltering(Chosen);

            int SelectPiece = EffectValue;

            // All requests 99 cells, Origin uses OriginTargetNumber, and otherwise EffectValue is
            // used.
            if (targetType == TargetType.All)
            {
                SelectPiece = 99;
            }
            else if (targetType == TargetType.Origin)
            {
                SelectPiece = OriginTargetNumber;
            }

            DeletePiece = RandomSelect(ValidPiece, SelectPiece);

            ParticlePlay(DeletePiece, ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            for (int i = 0; i < DeletePiece.Length; i++)
            {
                Piece piece = PieceManager.PieceMap[DeletePiece[i]];
                // A cell that became empty while the particles played is skipped.
                if(piece != null)
                    piece.SkillDelete();
            }

            PieceManager.action.DropPieceW();
        }
    }
}
