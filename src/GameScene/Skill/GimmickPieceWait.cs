/*
 * Makes randomly chosen cells whose state is in TargetPiece wait a number of turns. BeginAction
 * sizes the pick from targetType and plays a shake effect. ParticleAfter takes the turn count from
 * WaitTurnType, calls SkillWait on each piece still present and then drops pieces.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 選ばれたマピを消すスキル - GimmickPieceWait
    /// </summary>
    public class GimmickPieceWait : SubSkill
    {
        // 選択対象マピ
        [SerializeField]
        List<PieceManager.PieceState> TargetPiece = new List<PieceManager.PieceState>(1);

        /// <summary>
        /// 指定数-対象-
        /// </summary>
        public enum TargetType
        {
            EffectPower,
            All,
            Origin,
        }
        /// <summary>
        /// 効果ターン-対象-
        /// </summary>
        public enum EffectTurnType
        {
            /// <summary>
            /// EffectPower uses EffectValue as the turn count; Origin uses OriginWaitTurn.
            /// </summary>
            EffectPower,
            Origin
        }

        // 指定数(99でAll)
        [Space(15)]
        public TargetType targetType = TargetType.EffectPower;
        [HideInInspector]
        public int OriginTargetNumber;
        // 効果ターン
        public EffectTurnType WaitTurnType = EffectTurnType.EffectPower;
        [HideInInspector]
        public int OriginWaitTurn;

        int[] ChangePiece; //選んだマス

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

            if (targetType == TargetType.All)
            {
                // All requests 99 cells, and Origin uses OriginTargetNumber.
                SelectPiece = 99;
            }
            else if (targetType == TargetType.Origin)
            {
                SelectPiece = OriginTargetNumber;
            }

            ChangePiece = RandomSelect(ValidPiece, SelectPiece);

            // A shake effect, not a flash, marks the chosen cells.
            ParticlePlay(ChangePiece, ParticleType.shake);
        }

        protected override void ParticleAfter()
        {
            // Example: EffectValue 2 under EffectPower gives every chosen piece SkillWait(2); the
            // same value is used for all cells.
            int WaitTurn = EffectValue;
            if (WaitTurnType == EffectTurnType.Origin)
            {
                WaitTurn = OriginWaitTurn;
            }
            for (int i = 0; i < ChangePiece.Length; i++)
            {
                Piece piece = PieceManager.PieceMap[ChangePiece[i]];
                if(piece != null)
                {
                    piece.SkillWait(WaitTurn);
                }
            }

            float InterbalTime = 0.38f;

            PieceManager.action.DropPiece(InterbalTime);
        }
    }
}
