/*
 * Oil stain gimmick that spreads. A static flag shared by all Ink pieces allows only one
 * end-of-turn spread per turn: BeginOfTurn clears it, and the first unlocked Ink to reach
 * EndOfTurn converts a nearby target piece, or a position from PieceManager.CheckGimmicks, into
 * Ink and sets the flag. A hit lowers Hp and sets the same flag, so a turn with a hit produces no
 * end-of-turn spread; if the Ink survives, milkUp spreads it after 1.5 seconds. SkillWait tints
 * the piece grey and suspends spreading until BeginOfTurn counts sozai[4] down to zero.
 */
using GameScene.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

namespace GameScene.Object
{
    /// <summary>
    /// 油汚れ
    /// </summary>
    public class Ink : Gimmick
    {
        /// <summary>
        /// 変更結果生成のポジション決定用
        /// </summary>
        private Vector3 posi_new;

        /// <summary>
        /// 出現位置決定済みフラグ
        /// </summary>
        private static bool dicision_random = false;


        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // init_coroutine returns Situation to Ready and plays the appear sound only when the
            // puzzle score is nonzero.
            Container.runCortian(init_coroutine);
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(11);
            Animator.SetTrigger("FeedIn");
            PieceManager.action.InstantiateParticle((Vector2)Position, Pa[0]);



        }

        /// <summary>
        /// 消し対象設定用
        /// </summary>
        public override void SkillDelete()
        {
            Delete();
        }

        /// <summary>
        /// スキルによって取られる暴走ターン
        /// </summary>
        public override void SkillWait(int round)
        {
            // While sozai[4] is positive, EndOfTurn and DamageProcess skip spreading; the grey
            // tint marks the locked state.
            sozai[4] = round;
            Render.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.water_lock);
       
            Debug.Log("milk Wait" + sozai[4]);
        }

        /// <summary>
        /// 通常ダメージを食らったとき
        /// </summary>
        /// <param name="matchX">マッチX位置</param>
        /// <param name="matchY">マッチY位置</param>
        public override void Damage(int matchX, int matchY)
        {
            DamageProcess();
        }


        /// <summary>
        /// ギミックダメージ
        /// </summary>
        public override void GimmickDamage(Piece gim=null)
        {
            DamageProcess();
        }

        /// <summary>
        /// パワーダメージ処理
        /// </summary>
        /// <param name="powerState">渡されたパワースキル消し属性</param>
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess();
        }

        public override void BeginOfTurn()
        {
            // Example: SkillWait(2) leaves 1 after the next turn start and 0 after the second,
            // when the tint is restored.
            if (sozai[4] > 0)
            {
                sozai[4]--;
                if (sozai[4] < 0)
                {
                    sozai[4] = 0;
                }

                if (sozai[4] != 0)
                {
                    return;
                }
                Render.color = new Color(255, 255, 255, 255);
            }
            //複数の焦げめが同時に決定するみたい
            //全体で１回だけ実行する
            dicision_random = false;
        }

        public override void EndOfTurn()
        {
            if (dead) return;
            if (sozai[4] > 0) return;
           
      
            // The flag is static, so once any Ink has spread or been hit this turn, the remaining
            // Ink pieces skip the spread.
            if (!dicision_random)
            {
                 if (CheckScript())
                {
                    dicision_random = true;
                    return;
                }
                // A -1 on either axis means no spot was found; the flag then stays clear, so the
                // next Ink this turn may still try.
                posi_new = PieceManager.CheckGimmicks(State);
                if (posi_new.x != -1 && posi_new.y != -1)
                {
                    Piece  gim = PieceManager.PieceMap[(int)posi_new.x * Witdh + (int)posi_new.y];
                    if (gim)
                    {
                        // An existing piece is re-classed in place with this Ink's data, and an
                        // empty cell gets a new piece created there.
                        gim.ChooseClass(gim.Position, PieceDataManager.GetPieceData(Id), false, false);
                    }
                    else
                    {
                        PieceManager.action.PieceInstantiate((int)posi_new.x, (int)posi_new.y, null, Id);
                    }
                    dicision_random = true;
                }
            }
        }


        /// <summary>
        /// ダメージ処理を実行する
        /// </summary>
        private void DamageProcess()
        {
            Debug.Log("milkDamage");
            // The flag is set even on the killing hit, so a hit in any form cancels this turn's
            // end-of-turn spread.
            Hp -= 1;
            //同一ターンに同じ場所で出ているならない
            dicision_random = true;

            if (Hp <= 0)
            {
                if (dead) return;
                dead = true;
                Animator.SetTrigger("FeedOut");
                Delete();
            }
            else
            {
                PieceManager.action.InstantiateParticle((Vector2)Position, Pa[1]);

                if (Hp == 1)
                {
                   // At Hp 1, sprite 0 appears after a 0.3 second delay rather than at once.
                   Container.runCortian(ChangeSprite);
                }

                if (sozai[4] > 0) return;
                Debug.Log("milk dame" + sozai[4]);

                // A surviving, unlocked Ink spreads to its neighbours through milkUp, even though
                // the flag blocks the end-of-turn spread.
                Container.runCortian(milkUp);
                PlaySound(0, 2);

            }
        }

        /// <summary>
        /// スプライトの変更
        /// </summary>
        /// <returns></returns>
        IEnumerator ChangeSprite()
        {
            yield return new WaitForSeconds(0.3f);
            Render.sprite = mySprites[0];
        }

        /// <summary>
        /// このピースの上下左右に出現させる
        /// </summary>      
        IEnumerator milkUp()
        {
            // If a nearby target piece was converted, that conversion takes the place of the
            // neighbour spread.
            if (CheckScript())
            {
                yield break;
            }
            // Situation stays Moving during the 1.5 second wait and returns to Ready only if
            // nothing else changed it.
            Situation = PieceManager.PieceSituation.Moving;
            yield return new WaitForSeconds(1.5f);

            PieceManager.action.OilGenerate(LastPos, Id);

            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }

        /// <summary>
        /// 初期化の処理のたびにエフェクトが発生するのを防ぐため
        /// </summary>
        /// <returns></returns>
        IEnumerator init_coroutine()
        {
            // The two waits add up to 0.45 seconds before the piece settles.
            yield return new WaitForSeconds(0.15f);
            yield return new WaitForSeconds(0.3f);

            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }

            if (GameManager.action.PuzzleScore == 0)
            {
                yield break;
            }

            PlaySound(0, 0);
        }

        /// <summary>
        /// 消す際にSEを鳴らして削除まで行う
        /// </summary>
        private void Delete()
        {
            PieceManager.action.InstantiateParticle((Vector2)Position, Pa[0]);
            PlaySound(0, 3);
            Container.ScaleAndDestroy();


        }

        /// <summary>
        /// 移動処理を行うかを確認する
        /// </summary>
        private bool CheckScript()
        {
            //最優先にギミック近くの探索
            Piece gim = PieceManager.GetNearPiece(LastPos, (PieceManager.PieceState)Tg[0], true);
            // GetNearPiece searches near LastPos for the state in Tg[0]; a match is converted to
            // Ink and counts as this turn's spread.
            if (gim)
            {
                gim.ChooseClass(gim.Position, PieceDataManager.GetPieceData(Id), false, false);
                return true;
            }
            return false;
        }
    }

}
