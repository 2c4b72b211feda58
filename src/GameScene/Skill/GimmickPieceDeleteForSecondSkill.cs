/*
 * Deletes EffectValue random cells whose state is in TargetPiece, and stores in AfterEffectValue
 * how many eligible cells that request could cover.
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
    public class GimmickPieceDeleteForSecondSkill : SubSkill
    {
        // 破壊するマスの属性を指定

        [SerializeField]
        List<PieceManager.PieceState> TargetPiece;

        int[] DeletePiece; //選んだマス

        public bool Chosen(Piece piece)
        {
            if (piece == null)
            {
                return false;
            }

            return (TargetPiece.Contains(piece.State));
        }

        protected override void BeginAction()
        {
            int[] ValidPiece = NominationFiltering(Chosen);

            int PiecePower = EffectValue;
            // AfterEffectValue is EffectValue capped at the eligible count; e.g. EffectValue 6
            // with 4 eligible cells stores 4.
            if (PiecePower > ValidPiece.Length)
            {
                // 千変万化対策
                this.AfterEffectValue = ValidPiece.Length;
            }
            else
            {
                this.AfterEffectValue = PiecePower;
            }

            // The request itself still uses the uncapped EffectValue.
            DeletePiece = RandomSelect(ValidPiece, PiecePower);

            ParticlePlay(DeletePiece, ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            for (int i = 0; i < DeletePiece.Length; i++)
            {
                Piece piece = PieceManager.PieceMap[DeletePiece[i]];
                // Cells that became empty before the particles finished are skipped.
                if (piece != null)
                    PieceManager.PieceMap[DeletePiece[i]].SkillDelete();
            }

            float InterbalTime = 0.38f;

            PieceManager.action.DropPiece(InterbalTime);
        }
    }
}
