/*
 * A gimmick that power hits or skill deletion destroy through DamageProcess, which uses dead so
 * that CheckTargetDie runs once. A neighbouring match only shows particle 251 and plays a sound,
 * and gimmick hits and MatchDamage do nothing.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Mushiba : Gimmick
    {
        public override void InitProcessInside(Vector2 pos, Manager.PieceDataManager.PieceDataStruct data)
        {
        }

        public override void SaveDataFukki()
        {
        }

        public override void SkillDelete()
        {
            DamageProcess();
        }

        public override void GimmickDamage(Piece gim = null)
        {
        }

        /*
         * パワーで破壊
         */

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess();
        }

        /*
         * ギミックが隣接している状態でマッチした際に呼ばれる処理
         */

        public override void MatchDamage(int x, int y)
        {
        }

        /*
         * ギミックが隣接している状態でマッチした際に呼ばれる処理
         */

        public override void Damage(int matchX, int matchY)
        {
            // Hp and dead are left unchanged here, so adjacent matches never remove it.
            PieceManager.action.InstantiateParticle(Position, 251, -5f);

            PlaySound();
        }

        private void DamageProcess()
        {
            // A later power or skill hit returns here without another sound or CheckTargetDie.
            if (dead)
            {
                return;
            }
            dead = true;

            PlaySound(1, 1);
            Container.CheckTargetDie(true, 0, 1);
        }
    }
}
