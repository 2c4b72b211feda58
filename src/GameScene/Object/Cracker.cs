/*
 * Breakable gimmick. Every damage entry point goes through DamageProcess, which takes one Hp and
 * shakes while Hp remains. The first time Hp reaches zero, it plays a scale animation and strikes
 * the three cells in the row above. Some entry points first set Hp so that this single decrement
 * lands on a chosen value.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using System.Collections;
    using UnityEngine;

    public class Cracker : Gimmick
    {
        /// <summary>
        /// Keeps the break from running twice. It is set on the first zero Hp or restored from a
        /// save.
        /// </summary>
        private bool isBroken;

        // ギミック生成時の処理
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            this.Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(AnimatorType.CRACKER);
            this.isBroken = false;
        }

        // セーブデータ復帰
        public override void SaveDataFukki()
        {
            if (this.Hp <= 0)
            {
                this.isBroken = true;
                this.Animator.SetTrigger("Scale");
            }
        }

        // システムによるギミックへのダメージ
        public override void GimmickDamage(Piece gim = null)
        {
            if (gim != null && gim.State == PieceManager.PieceState.thunder)
            {
                // Hits from thunder-state pieces are ignored.
                return;
            }

            this.DamageProcess();
        }

        // manipulate, special, boss等のマッチ、ダメージ時にそのエリアにあるピースへのダメージ
        public override void Damage(int matchX, int matchY)
        {
            // 自分以相手がスペシャルマッチした場合
            this.DamageProcess();
        }

        // パワーゲージによるダメージ
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.DamageProcess();
        }

        // スキルによるダメージ
        public override void SkillDamage()
        {
            // Forcing Hp to 1 means the decrement in DamageProcess always breaks the cracker.
            this.Hp = 1;
            this.DamageProcess();
        }

        public override void SkillDamage(int num)
        {
            // This removes one less than num, because DamageProcess takes the last point: Hp 5
            // with num 3 gives 3 here, then 2, so the cracker shakes.
            this.Hp -= (num - 1);
            this.DamageProcess();
        }

        // スキルにより対処
        public override void SkillAction()
        {
            this.Hp = 1;
            this.DamageProcess();
        }

        // スキルによるデリート
        public override void SkillDelete()
        {
            this.Hp = 0;
            this.DamageProcess();
        }

        private void DamageProcess()
        {
            --this.Hp;

            if (this.Hp <= 0)
            {
                if (!this.isBroken)
                {
                    this.isBroken = true;
                    this.Container.runCortian(this.rmUpThreePieces);
                }
            }
            else
            {
                this.Animator.SetTrigger("Shake");
            }
        }

        private IEnumerator rmUpThreePieces()
        {
            this.Animator.SetTrigger("Scale");
            PieceManager.action.InstantiateParticle(this.Position, this.Pa[0]);
            this.PlaySound(0, 0);
            // The short wait lets the scale animation start before the cells above are struck.
            yield return new WaitForSeconds(0.15f);
            var posY = (int)this.Position.y;
            var posX = (int)this.Position.x;
            // i runs from -1 to 1, so a cracker at (3,4) strikes (2,5), (3,5) and (4,5).
            for (var i = -1; i < 2; ++i)
            {
                PieceManager.strikeBlock(posX + i, posY + 1, this.Container);
            }
        }
    }
}
