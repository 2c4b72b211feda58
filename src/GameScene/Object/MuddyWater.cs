/*
 * A mud gimmick that spreads by copying itself and is removed by any single hit, which turns its
 * cell back into a normal piece. It sets PieceManager.DoroAru on creation. It spreads at EndOfTurn
 * only while PieceManager.WaterOrDoro is true and SkillWait has not frozen it. isDamaged and
 * dicision_random are static, so one hit or one spread stops every MuddyWater from spreading until
 * BeginOfTurn clears them.
 */
using System.Collections;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class MuddyWater : Gimmick
    {
        private Vector3 posi_new;
        private static bool isDamaged;
        private static bool dicision_random;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // アニメーション初期化
            Container.runCortian(init_coroutine);
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator((int)PlugType.sink_out);
            // フィードイン再生
            Animator.SetTrigger("FeedIn");
            // 移動中にステート変更（インスタンス即削除を防ぐため）
            Situation = PieceManager.PieceSituation.Moving;

            PieceManager.DoroAru = true;
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5f);    // DustA
        }

        public override void SkillDelete()
        {
            Debug.Log("Skill Damage ,be Deleted");
            Hp = 0;
            Container.ScaleAndDestroy();    // パーティクル化
        }

        /*
         * スキルで止まる
         */

        public override void SkillWait(int num)
        {
            sozai[4] = num;

            AudioManager.PlaySoundEffect(AudioManager.GameSe.water_lock, 1f);

            Render.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        /*
         * ギミックが隣接している状態でマッチした際に呼ばれる処理
         */

        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            Damage();
        }

        /*
         * パワーでやられ
         */

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        private new void Damage()
        {
            isDamaged = true;

            PlaySound(0, 3); // 消滅再生
            // The cell is not emptied: this piece is converted in place to normal piece data.
            Container.ChooseClass(Position, PieceDataManager.GetPieceData((int)PieceSpecial.normal));
        }

        public override void BeginOfTurn()
        {
            isDamaged = false;
            dicision_random = false;

            // Freeze countdown: the colour is restored on the BeginOfTurn that brings sozai[4] to
            // zero, and EndOfTurn may spread in that same turn.
            if (sozai[4] > 0)
            {
                sozai[4] -= 1;
                if (sozai[4] < 0)
                {
                    sozai[4] = 0;
                }
                if (sozai[4] == 0)
                {
                    Render.color = new Color(255f, 255f, 255f, 255f);
                }
            }
        }

        public override void EndOfTurn()
        {
            if (!PieceManager.WaterOrDoro)
            {
                return;
            }
            if (sozai[4] > 0)
            {
                return;
            }

            if (!isDamaged && !dicision_random)
            {
                posi_new = PieceManager.CheckGimmicks(State);   //修理するところをランダム
                if (posi_new.x != -1 && posi_new.y != -1)
                {
                    //エサを配置
                    Piece p = (PieceManager.PieceMap[(int) posi_new.x*Witdh + (int) posi_new.y]);
                    // An existing piece is converted only when it is Ready. In every other case,
                    // including an occupied cell whose piece is not Ready, a new piece with this
                    // Id is instantiated at the chosen cell.
                    if (p && p.situation == PieceManager.PieceSituation.Ready)
                    {
                        p.ChooseClass(p.Position, PieceDataManager.GetPieceData(Id));
                    }
                    else
                    {
                        PieceManager.action.PieceInstantiate((int) posi_new.x, (int) posi_new.y, null, Id);
                    }
                    // Set only on success, so if CheckGimmicks finds no cell, another MuddyWater
                    // may still try this turn.
                    dicision_random = true;
                }
            }
        }

        private IEnumerator init_coroutine()
        {
            yield return new WaitForSeconds(0.45f);
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }

            // The appearance sound plays only when PuzzleScore is nonzero; with a score of 0 the
            // coroutine ends silently after the state change.
            if (GameManager.action.PuzzleScore == 0)
            {
                yield break;
            }
            PlaySound(0, 1);
        }
    }
}
