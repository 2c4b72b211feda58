/*
 * Damages randomly chosen cells whose state is in TargetPiece. BeginAction sizes the pick from
 * targetType, chooses the cells and flashes them. ParticleAfter works out the damage from
 * damageType, damages each piece still present, runs its RuleCheck and then lets pieces drop.
 */
using System.Collections.Generic;
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    /// <summary>
    /// 選ばれたマピにダメージを与えるスキル - GimmickPieceDamage
    /// </summary>
    public class GimmickPieceDamage : SubSkill
    {

        /// <summary>
        /// EffectPower uses EffectValue, Origin uses OriginTargetNumber, and All requests 99 cells.
        /// </summary>
        public enum TargetType
        {
            EffectPower,
            Origin,
            All,
        }

        /// <summary>
        /// One leaves the damage at 0, which selects the piece's parameterless SkillDamage.
        /// </summary>
        public enum DamageType
        {
            One,
            EffectPower,
            Origin
        }

        // 選択対象マピ
        [SerializeField]
        List<PieceManager.PieceState> TargetPiece;

        // 指定数(99でAll)
        public TargetType targetType = TargetType.EffectPower;
        [HideInInspector]
        public int OriginTargetNumber;
        // 与えるダメージ
        public DamageType damageType;
        [HideInInspector]
        public int OriginDamage;

        /// <summary>
        /// Set in BeginAction and read back in ParticleAfter.
        /// </summary>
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

            int SelectPiecePower = EffectValue;

            if (targetType == TargetType.All)
            {
                SelectPiecePower = 99;
            }else if(targetType == TargetType.Origin)
            {
                SelectPiecePower = OriginTargetNumber;
            }

            DeletePiece = RandomSelect(ValidPiece, SelectPiecePower);

            ParticlePlay(DeletePiece, ParticleType.flash);
        }

        protected override void ParticleAfter()
        {
            // Damage stays 0 for One; an EffectValue or OriginDamage of 0 or less also ends up on
            // the parameterless overload.
            int Damage = 0;
            if(damageType == DamageType.EffectPower)
            {
                Damage = EffectValue;
            }else if(damageType == DamageType.Origin)
            {
                Damage = OriginDamage;
            }
            for (int i = 0; i < DeletePiece.Length; i++)
            {
                Piece piece = PieceManager.PieceMap[DeletePiece[i]];
                // 「フォビア」!!!を同時に使用した時に発生するnullリダレスを防止
                SkillDamage(piece, Damage);
                // RuleCheck runs only after the damage is applied and is skipped for empty cells.
                if (piece != null) { piece.RuleCheck(); }
            }
            float InterbalTime = 0.38f;

            PieceManager.action.DropPiece(InterbalTime);
        }

        private void SkillDamage(Piece piece, int Damage)
        {
            if(piece != null)
            {
                // Values below 1 fall back to the overload without an amount; e.g. Damage 3 calls
                // SkillDamage(3).
                if(Damage < 1) { piece.SkillDamage(); }
                else { piece.SkillDamage(Damage); }
            }
        }
    }
}
