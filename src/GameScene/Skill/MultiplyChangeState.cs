/*
 * Turns randomly chosen cells whose state is in sourcePiece into ForPieceState, with the count
 * scaled by MultiplyNum. BeginAction picks and flashes the cells. ParticleAfter changes each piece
 * still present and drops pieces.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 指定した属性マスを、指定したマスに変化させるスキル-MultiplyChangeState
    /// </summary>
    public class MultiplyChangeState : SubSkill
    {
        // 選択対象
        [SerializeField]
        PieceManager.PieceState ForPieceState;
        // 変化するマスの属性を指定
        [SerializeField]
        List<PieceManager.PieceState> sourcePiece;

        int[] ChangePiece; //選んだマス

        // 倍率
        public float MultiplyNum;

        public bool Chosen(Piece piece)
        {
            if (piece == null)
            {
                return false;
            }
            return (sourcePiece.Contains(piece.State));
        }

        protected override void BeginAction()
        {
            int[] ValidPiece = NominationFiltering(Chosen);

            // FloorToInt rounds down: EffectValue 3 with MultiplyNum 1.5 gives 4, and EffectValue
            // 3 with MultiplyNum 0.3 gives 0.
            int SelectPiece = Mathf.FloorToInt(EffectValue * MultiplyNum);

            ChangePiece = RandomSelect(ValidPiece, SelectPiece);

            ParticlePlay(ChangePiece, ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            for (int i = 0; i < ChangePiece.Length; i++)
            {
                Piece piece = PieceManager.PieceMap[ChangePiece[i]];
                // A cell that became empty before the particles finished is skipped.
                if(piece != null)
                    PieceManager.PieceMap[ChangePiece[i]].ChangeState(ForPieceState, 1);
            }

            float InterbalTime = 0.38f;

            PieceManager.action.DropPiece(InterbalTime);
        }
    }
}
