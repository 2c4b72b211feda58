/*
 * Balloon gimmick whose Hp moves between 0 and 5. Every hit path lowers Hp by one through
 * damageProcess, and on a turn with no hit EndOfTurn raises it by one, up to a cap of 5.
 * BeginOfTurn clears isDamage and every hit sets it, so the balloon heals only when no damage
 * arrived between those two calls. Each Hp change plays one of the six clips registered in
 * InitProcessInside. Reaching 0 sets off a rhombus bomb around the piece and removes its
 * container, and the skill paths zero Hp first so that a single call is enough to destroy it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;


namespace GameScene.Object
{
    /// <summary>
    /// 耐久風船
    /// </summary>
    public class HeavyBalloon : Gimmick
    {
        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // Clips are registered under the same names that nonDamageProcess and damageProcess
            // pass to Animation.Play, so the strings here and there must stay identical.
            Animation.AddClip(PieceManager.GetAnimationClip("BalloonAnim1"), "BalloonAnim1");
            Animation.AddClip(PieceManager.GetAnimationClip("BalloonAlphaDown"), "BalloonAlphaDown");
            Animation.AddClip(PieceManager.GetAnimationClip("BalloonAlphaDown2"), "BalloonAlphaDown2");
            Animation.AddClip(PieceManager.GetAnimationClip("BallonAnim2"), "BallonAnim2");
            Animation.AddClip(PieceManager.GetAnimationClip("BalloonAlphaUp"), "BalloonAlphaUp");
            Animation.AddClip(PieceManager.GetAnimationClip("BalloonAlphaUp2"), "BalloonAlphaUp2");
        }

        /// <summary>
        /// フローティングピースだった場合に盤面復帰する時の処理
        /// </summary>
        public override void SaveDataFukki()
        {
            //消しての復帰
            Container.WaitAndCallBack(0.3f, 0);
        }

        /// <summary>
        /// マッチ時ダメージ処理
        /// </summary>
        /// <param name="x">マッチX位置</param>
        /// <param name="y">マッチY位置</param>
        public override void Damage(int x,int y)
        {
            isDamage = true;
            damageProcess();
        }


        /// <summary>
        /// ギミックなどのdamage
        /// </summary>
        public override void GimmickDamage(Piece piece)
        {
            damageProcess();
        }

        /// <summary>
        /// 特殊消しダメージ
        /// </summary>
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            damageProcess();
        }

        /// <summary>
        /// Skillダメージ処理
        /// </summary>
        public override void SkillAction()
        {
            // Zeroing Hp first makes the decrement in damageProcess reach -1, which satisfies its
            // Hp <= 0 branch and destroys the balloon in one call.
            Hp = 0;
            damageProcess();
        }

        /// <summary>
        /// すべてを消す用
        /// </summary>
        public override void SkillDelete()
        {
            Hp = 0;
            damageProcess();
        }

        /// <summary>
        /// 風船の回復
        /// </summary>
        public override void EndOfTurn()
        {
            if (!isDamage)
            {
                nonDamageProcess();
            }
        }


        /// <summary>
        /// 次ターンにダメージを受けていないかを取得用
        /// </summary>
        public override void BeginOfTurn()
        {
            isDamage = false;
        }

        /// <summary>
        /// 回復終了コールバック
        /// </summary>
        public override void AnimCallBack()
        {
            Debug.LogError(Hp + "animationの終了"+ GetState());
            // GetState maps Hp to a sprite index, so the sprite shown after a clip matches the
            // current Hp.
            int spriteTree = GetState();
            Render.sprite = mySprites[spriteTree];
        }


        /// <summary>
        /// Waits 0.4 seconds, then applies the sprite for the current Hp, the same way AnimCallBack
        /// does.
        /// </summary>
        IEnumerator WaitChange()
        {
            yield return new WaitForSeconds(0.4f);

            AnimCallBack();
        }

        /// <summary>
        /// ダメージを受けていないときの回復処理
        /// </summary>
        private void nonDamageProcess()
        {
            Hp += 1;
            // Hp is capped at 5, and healing an already full balloon returns here before any sound
            // or animation, so a full balloon stays silent.
            if (Hp >5)
            {
                Hp = 5;
                return;
            }
            Debug.LogError(" No Dam Ballon Hp:" + Hp);

            PlaySound(0, 2);

            // The clip is chosen by the healed Hp: 1 to 3 plays BalloonAnim1, 4 plays
            // BalloonAlphaDown and 5 plays BalloonAlphaDown2.
            if (Hp <= 3)
            {
                Animation.Play("BalloonAnim1");

            }

            if (Hp == 4)
            {
                Animation.Play("BalloonAlphaDown");

            }

            if (Hp == 5)
            {
                Animation.Play("BalloonAlphaDown2");
            }

        }

        /// <summary>
        /// ダメージ処理
        /// </summary>
        private void damageProcess()
        {
            
            // The dead flag ignores hits that arrive after the balloon has already popped and been
            // queued for removal.
            if (dead) return;
            isDamage = true;
            Hp -= 1;
            // The clip is chosen by Hp after the hit: 4 plays BalloonAlphaUp2, 3 plays
            // BalloonAlphaUp, and 2 or lower plays BallonAnim2. For example, a hit at Hp 5 leaves
            // 4.
            if (Hp <= 2)
            {
                Animation.Play("BallonAnim2");
            }

            if (Hp == 3)
            {
                Animation.Play("BalloonAlphaUp");
            }

            if (Hp == 4)
            {
                Animation.Play("BalloonAlphaUp2");
            }

            if (Hp <= 0)
            {
                if (dead) return;
                dead = true;
                // The bomb is centred on Position and is given Container, and it runs before
                // Delete scales and destroys that container.
                PieceManager.bombRhombus(Position,Container);
                Delete();
                return;
            }

            PlaySound(0, 1);
        }

        /// <summary>
        /// 画像のステート数取得
        /// </summary>
        /// <returns></returns>
        private int GetState()
        {
            // Hp 0 or 1 keeps index 0, Hp 2 gives 1, and any Hp above 2 gives 2.
            int spriteTree = 0;
            if (Hp == 2)
            {
                spriteTree = 1;
                
            }
            else if(Hp > 2)
            {

                spriteTree = 2;
            }

            return spriteTree;
        }

        /// <summary>
        /// 消し用
        /// </summary>
        private void Delete()
        {
            
            PlaySound(0, 0);
            Container.ScaleAndDestroy();
        }

    }
}
