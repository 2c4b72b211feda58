/*
 * Honeycomb gimmick with two outcomes. A match or gimmick hit sends out a bee: after 0.2 seconds
 * PieceManager changes a nearby normal piece into the state stored in Tg[0], and isDamage blocks
 * further hits until that finishes. Skill and power hits skip the bee and destroy the honeycomb at
 * once, with a sound and particle Pa[1].
 */
using GameScene.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// はちみつ
/// </summary>
namespace GameScene.Object
{
    public class HoneyComb : Gimmick
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        /// <summary>
        /// 消し対象設定用
        /// </summary>
        public override void SkillDelete()
        {
            Hp = 0;
            PowerDamage();
        }

        /// <summary>
        /// Damage処理
        /// </summary>
        public override void SkillDamage()
        {
            PowerDamage();
        }

        public override void SkillDamage(int num)
        {
            // Lowers Hp by num minus one before destroying; for example, num 3 takes 2 Hp. The
            // destruction then happens whatever Hp is left.
            Hp -= num-1;
            PowerDamage();
        }

        /// <summary>
        /// パワーダメージ処理
        /// </summary>
        /// <param name="powerstate">渡されたパワースキル消し属性</param>
        public override void PowerDamage(PieceManager.PieceState powerstate)
        {
            PowerDamage();
        }

        private void PowerDamage()
        {
            PlaySound(0, 0);
            PieceManager.action.InstantiateParticle((Vector2)Position, Pa[1], -5f);
            Container.ScaleAndDestroy();
        }

        /// <summary>
        /// マッチダメージ処理
        /// </summary>
        /// <param name="matchX">マッチX位置</param>
        /// <param name="matchY">マッチY位置</param>
        public override void Damage(int matchX, int matchY)
        {
            getDamage();
        }


        /// <summary>
        /// はちみつギミックのダメージ処理用
        /// </summary>
        /// <param name="gim">ダメージ元のギミック</param>
        public override void GimmickDamage(Piece gim = null)
        {
            getDamage();
        }

        /// <summary>
        /// 侵蝕蜂の出現
        /// </summary>
        public void getDamage()
        {
            //侵食中であれば
            if (isDamage) return;
            // Set before the coroutine starts and cleared only at its end, so repeated hits during
            // the 0.2 second wait produce a single bee.
            isDamage = true;
            PlaySound(1, 1);
            PieceManager.action.InstantiateParticle((Vector2)Position, Pa[0], -5f);
            Container.runCortian(GoBee);
        }


        IEnumerator GoBee()
        {
            yield return new WaitForSeconds(0.2f);
            
            // LastPos gives the board cell, Acquisition and Container.limit are passed through
            // unchanged, and the state the piece changes to comes from Tg[0].
            PieceManager.action.GetNearMaseXPieceChange(LastPos, PieceManager.PieceState.normal, Acquisition, Container.limit, (PieceManager.PieceState)Tg[0]);
            isDamage = false;
        }
    }
}
