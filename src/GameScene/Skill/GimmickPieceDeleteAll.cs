/*
 * Deletes every cell whose state is in TargetPiece, with no configured count. BeginAction asks
 * RandomSelect for as many cells as passed the filter and flashes them. ParticleAfter deletes them
 * and drops pieces with a 0.38 interval.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 選ばれたマピを消すスキル - GimmickPieceDeleteAll
    /// </summary>
    public class GimmickPieceDeleteAll : SubSkill
    {
        // 破壊するマスの属性を指定
        [SerializeField]
        List<PieceManager.PieceState> TargetPiece;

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

            // Requesting ValidPiece.Length cells asks for the whole filtered set rather than a set
            // count.
            DeletePiece = RandomSelect(ValidPiece, ValidPiece.Length);

            ParticlePlay(DeletePiece, ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            for (int i = 0; i < DeletePiece.Length; i++)
            {
                // Skips any chosen cell that no longer holds a tile when the particles end.
                if (PieceManager.PieceMap[DeletePiece[i]] == null) continue;
                PieceManager.PieceMap[DeletePiece[i]].SkillDelete();
            }

            float InterbalTime = 0.38f;

            PieceManager.action.DropPiece(InterbalTime);
        }
    }
}
