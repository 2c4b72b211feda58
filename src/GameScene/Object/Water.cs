/*
 * A spreading water piece. After a turn in which no water piece was hit, it copies itself onto the
 * cell picked by PieceManager.CheckGimmicks, either converting a ready piece there or spawning a
 * new one. isDamaged and dicision_random are static and so shared by all water pieces. One hit on
 * any of them stops all spreading that turn, and once one has spread the rest skip it. Both flags
 * reset at turn start. Each hit removes one Hp and the piece is deleted at zero. A skill-wait
 * counter greys it out and blocks spreading until it runs down.
 */
using GameScene.Manager;
using System.Collections;
using UnityEngine;

namespace GameScene.Object
{
    public class Water : Gimmick
    {
        private Vector3 posi_new;
        static bool isDamaged;
        static bool dicision_random;

        #region 初期化

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // The coroutine swaps the sprite after 0.15 s and returns Moving to Ready after a
            // further 0.3 s.
            Container.runCortian(init_coroutine);
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(11);
            Animator.SetTrigger("FeedIn");
            Situation = PieceManager.PieceSituation.Moving;
            PieceManager.WaterAru = true;
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5, null);
        }

        #endregion 初期化

        #region 必殺技で破壊される

        public override void SkillDelete()
        {
            Debug.Log("Skill Damage ,be Deleted");
            Container.ScaleAndDestroy(false, false);
        }

        #endregion 必殺技で破壊される

        #region スキル待ち

        public override void SkillWait(int num)
        {
            sozai[SozaiType.skill] = num;
            AudioManager.PlaySoundEffect(AudioManager.GameSe.water_lock);

            // A half-brightness tint marks the waiting state; BeginOfTurn restores white when the
            // counter reaches zero.
            Render.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        #endregion スキル待ち

        #region 消されたら消える
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess();
        }
        #endregion 消されたら消える優先

        #region 隣の駒が消されたら消える
        public override void Damage(int matchX, int matchY)
        {
            DamageProcess();
        }
        public override void GimmickDamage(Piece gim = null)
        {
            DamageProcess();
        }
        private void DamageProcess()
        {
            // Static, so any damaged water piece stops every water piece from spreading this turn.
            isDamaged = true;
            Hp -= 1;
            if (Hp <= 0)
            {
                Animator.SetTrigger("FeedOut");
                Delete();
            }
            else
            {
                PlaySound(0, 2);
            }
        }

        #endregion 隣の駒が消されたら消える

        #region ターン開始

        public override void BeginOfTurn()
        {
            isDamaged = false;
            dicision_random = false;
            Situation = PieceManager.PieceSituation.Ready;
            // Counted down at turn start. After SkillWait(2) the counter is 1 at the next turn
            // start, and 0 with the colour restored at the one after.
            if (sozai[(int)Sozai.skill] > 0)
            {
                sozai[SozaiType.skill]--;
                if (sozai[SozaiType.skill] < 0)
                {
                    sozai[SozaiType.skill] = 0;
                }
                if (sozai[SozaiType.skill] != 0) return;

                Render.color = new Color(1f, 1f, 1f, 1f);
            }
        }

        #endregion ターン開始

        #region ターン終了

        public override void EndOfTurn()
        {
            // No spreading while PieceManager.WaterOrDoro is set or while this piece is waiting.
            if (PieceManager.WaterOrDoro) return;
            if (sozai[(int)Sozai.skill] > 0) return;
            if (!isDamaged && !dicision_random)
            {
                posi_new = PieceManager.CheckGimmicks(State);

                // A result with -1 in either coordinate means there is no target and spreading is
                // skipped.
                if (posi_new.x != -1 && posi_new.y != -1)
                {
                    Piece target_Obj = PieceManager.PieceMap[(int)posi_new.x * Witdh + (int)posi_new.y];

                    // A ready piece is converted in place to this piece's Id. Otherwise a new
                    // piece with this Id is created at those coordinates.
                    if (target_Obj && target_Obj.situation == PieceManager.PieceSituation.Ready)
                    {
                        target_Obj.ChooseClass(target_Obj.Position, PieceDataManager.GetPieceData(Id), false, false);
                    }
                    else
                    {
                        PieceManager.action.PieceInstantiate((int)posi_new.x, (int)posi_new.y, null, Id);
                    }

                    // Static, so the first piece to spread uses up the spread for every water
                    // piece this turn.
                    dicision_random = true;
                }
            }
        }

        #endregion ターン終了

        // 以下は内部の処理

        #region 初期コルーチン

        private IEnumerator init_coroutine()
        {
            // Situation stays Moving until these waits finish.
            yield return new WaitForSeconds(0.15f);

            Render.sprite = mySprites[0];

            yield return new WaitForSeconds(0.3f);

            if (Situation == PieceManager.PieceSituation.Moving) Situation = PieceManager.PieceSituation.Ready;

            // The appearance sound is skipped while the puzzle score is still zero.
            if (GameManager.action.PuzzleScore == 0) yield break;

            PlaySound(0, 1);
        }

        #endregion 初期コルーチン

        private void Delete()
        {
            PieceManager.action.InstantiateParticle(Position, Pa[1], -5, null);
            PlaySound(0, 1);
            Container.ScaleAndDestroy(false, false);
        }
    }
}
