/*
 * A spreading board gimmick: it fades in, loses one Hp per skill hit or horizontal-arrow power hit
 * and is removed at zero, and at the end of each turn it may copy itself onto a cell chosen by
 * PieceManager.CheckGimmicks. isDamaged and dicision_random are static, so every MissDish shares
 * them. BeginOfTurn clears them, and once any instance is damaged or has spread, no MissDish
 * spreads for the rest of that turn. sozai[4] holds the frozen-turn count from SkillWait.
 */
using System.Collections;
using DG.Tweening;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class MissDish : Gimmick
    {
        private Vector3 posi_new;
        private static bool isDamaged;
        private static bool dicision_random;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // アニメーション初期化
            Container.runCortian(init_coroutine);
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator((int) PlugType.sink_out);
            // フィードイン再生
            Animator.SetTrigger("FeedIn");
            // 移動中にステート変更（インスタンス即削除を防ぐため）
            Situation = PieceManager.PieceSituation.Moving;

            PieceManager.action.LoadParticle(44); // DustA
            PieceManager.action.LoadParticle(47); // DustB
            PieceManager.action.InstantiateParticle(Position, 44, -5f);  // DustA
        }

        public override void SkillDelete()
        {
            Debug.Log("Skill Damage ,be Deleted");
            Container.ScaleAndDestroy(); // パーティクル化
        }

        public override void SkillDamage()
        {
            DamageProcess();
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
         * パワーでやられ
         */

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            // Only horizontal arrow power hits count; any other power state leaves the dish
            // untouched.
            if (powerState == PieceManager.PieceState.arrowHorizontal)
            {
                DamageProcess();
            }
        }

        public override void Damage(int matchX, int matchY)
        {
            // A neighbouring match only plays a sound; unlike skill and power hits it takes no Hp.
            PlaySound(1);
        }

        public override void GimmickDamage(Piece gim = null)
        {
        }

        private void DamageProcess()
        {
            isDamaged = true;
            --Hp;
            
            PlaySound(0, 1);
            
            if (Hp <= 0)
            {
                Animator.SetTrigger("FeedOut");
                Delete();
            }
        }

        public override void BeginOfTurn()
        {
            isDamaged = false;
            dicision_random = false;
            Situation = PieceManager.PieceSituation.Ready;

            // Freeze countdown, e.g. SkillWait(2) sets 2, the next BeginOfTurn makes it 1 and the
            // one after makes it 0 and restores the colour; EndOfTurn skips spreading while it is
            // above zero.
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
                    Piece p = PieceManager.PieceMap[(int) posi_new.x*Witdh + (int) posi_new.y];
                    if (p)
                    {
                        p.ChooseClass(p.Position, PieceDataManager.GetPieceData(Id));
                    }
                    else
                    {
                        PieceManager.action.PieceInstantiate((int) posi_new.x, (int) posi_new.y, null, Id);
                    }
                    // Set only when a cell was found, so if the search fails another MissDish may
                    // still try in the same turn.
                    dicision_random = true;
                }
            }
        }

        private IEnumerator init_coroutine()
        {
            // After 0.15 s the sprite switches to mySprites[0]; 0.3 s later (0.45 s after init)
            // the piece becomes Ready, unless its Situation has been changed in the meantime.
            yield return new WaitForSeconds(0.15f);
            Render.sprite = mySprites[0];
            yield return new WaitForSeconds(0.3f);
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }

        private void Delete()
        {
            PieceManager.action.InstantiateParticle(Position, 47, -5f); // DustB
            Container.ScaleAndDestroy(); // パーティクル化
        }
    }
}
