/*
 * Triggers SkillAction on randomly chosen cells whose state is in TargetPiece. BeginAction sizes
 * the pick from targetType and plays particles, all at once for All and by flash otherwise.
 * ParticleAfter calls SkillAction on each piece still present and then drops pieces.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 選ばれたマピのIgnitionを動かすスキル - IgnitionPieceAction
    /// </summary>
    public class IgnitionPieceAction : SubSkill
    {
        /// <summary>
        /// 指定数-対象-
        /// </summary>
        public enum TargetType
        {
            EffectPower,
            All,
            Origin
        }

        // 選択対象マピ
        public List<PieceManager.PieceState> TargetPiece;

        // 指定数(99でAll)
        [Space(15)]
        public TargetType targetType = TargetType.EffectPower;
        [HideInInspector]
        public int OriginTargetNumber;

        int[] ChangePiece; //選んだマス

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

            int SelectPiece;
            // EffectPower uses EffectValue, All requests 99 cells, and any other value falls
            // through to OriginTargetNumber.
            if (targetType == TargetType.EffectPower)
            {
                SelectPiece = EffectValue;
            }
            else if (targetType == TargetType.All)
            {
                SelectPiece = 99;
            }
            else
            {
                SelectPiece = OriginTargetNumber;
            }

            ChangePiece = RandomSelect(ValidPiece, SelectPiece);

            // For All, every chosen cell's particle plays simultaneously instead of through
            // ParticlePlay with flash.
            if(targetType == TargetType.All)
            {
                ParticlePlaySimultaneous(ChangePiece);
            }
            else
            {
                ParticlePlay(ChangePiece, ParticleType.flash);
            }
        }

        protected override void ParticleAfter()
        {
            for (int i = 0; i < ChangePiece.Length; i++)
            {
                Piece piece = PieceManager.PieceMap[ChangePiece[i]];
                // A cell that became empty before the particles finished is skipped.
                if (piece != null)
                {
                    piece.SkillAction();
                }
            }

            float InterbalTime = 0.38f;

            PieceManager.action.DropPiece(InterbalTime);
        }
    }
}
