/*
 * Runs a piece whose Hp falls by one on every hit and rises by one, up to 5, on each turn without
 * a hit. isDamage is cleared at BeginOfTurn, set by any hit and checked at EndOfTurn to choose
 * between the two paths. Each change plays a clip or an alpha shake. Then, 0.4 seconds later or on
 * an animation callback, SetRender picks the sprite from Hp. At zero it calls bombRhombus around
 * itself and shrinks away.
 */
using System.Collections;
using GameScene.Manager;
using GameScene.Utility;
using UnityEngine;

namespace GameScene
{
    namespace Object
    {

        public class Balloon : Gimmick
        {
            //フォルト生成時に親：動作を変更
            public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
            {
                Animation.AddClip(PieceManager.GetAnimationClip("BalloonAnim1"), "BalloonAnim1");
                // The two clip names are spelled differently; each Play call must use exactly the
                // name registered here.
                Animation.AddClip(PieceManager.GetAnimationClip("BallonAnim2"), "BallonAnim2");
                PieceManager.action.LoadParticle(53);
            }
            public override void SaveDataFukki()
            {
                Container.WaitAndCallBack(0.3f);
            }
            public override void AnimCallFunc(int param)
            {
                SetRender();
            }
            public override void Damage(int x, int y)
            {
                isDamage = true;
                damageProcess();
            }

            public override void GimmickDamage(Piece piece)
            {
                damageProcess();
            }

            public override void PowerDamage(PieceManager.PieceState powerState)
            {
                damageProcess();
            }

            public override void SkillAction()
            {
                // Setting 0 lets damageProcess take Hp to -1, which reaches the explosion branch
                // whatever Hp was before.
                Hp = 0;
                damageProcess();
            }

            public override void SkillDamage()
            {
                damageProcess();
            }
            public override void SkillDamage(int num)
            {
                // damageProcess subtracts one more, so the net loss is num: Hp 5 with num 2
                // becomes 4, then 3.
                Hp -= num - 1;
                damageProcess();
            }

            public override void SkillDelete()
            {
                Hp = 0;
                damageProcess();
            }

            public override void EndOfTurn()
            {
                if (!isDamage)
                {
                    nonDamageProcess();
                }
            }

            public override void BeginOfTurn()
            {
                isDamage = false;
            }
            public void finishAnim()
            {
                SetRender();

            }
            public override void AnimCallBack()
            {
                SetRender();
            }

            void SetRender()
            {
                int st = GetState();
                Render.sprite = mySprites[st];
                Debug.LogError(Hp + "animationの終了" + st);
            }
            IEnumerator WaitChange()
            {
                yield return new WaitForSeconds(0.4f);
                finishAnim();
            }

            void nonDamageProcess()
            {
                Container.runCortian(WaitChange);
                // At the cap of 5, the sound and animation are skipped, though the delayed sprite
                // refresh above still runs.
                Hp += 1; if (Hp > 5) { Hp = 5; return; }
                Debug.LogError(" No Dam Ballon Hp:" + Hp);
                PlaySound(0,2);
                // Growing to 3 or less plays BalloonAnim1; reaching 4 or 5 only changes alpha.
                if (Hp <= 3) Animation.Play("BalloonAnim1");//animation
                if (Hp == 4 || Hp == 5)
                {
                    Container.AlphaChange(0.35f);//揺れていたら維持
                }
            }

            void damageProcess()
            {
                isDamage = true;
                Hp -= 1;
                Container.runCortian(WaitChange);
                Debug.LogError("Dam Ballon Hp:" + Hp);
                // Falling to 2 or less plays BallonAnim2; falling to 3 or 4 only changes alpha.
                if (Hp <= 2)//animation
                {
                    Animation.Play("BallonAnim2");
                }
                if (Hp == 3 || Hp == 4)
                {
                    Container.AlphaChange(0.35f);//揺れていたら維持
                }
                if (Hp <= 0)
                {
                    // dead keeps the explosion to one time even if more hits arrive at zero or
                    // below.
                    if (dead) return;
                    dead = true;
                    PieceManager.bombRhombus(Position, Container); Delete();
                }
                else//揺れていないSEはここに
                    PlaySound(0,1);
            }
            int GetState()
            {
                // Maps Hp to a sprite index: 2 gives 1, above 2 gives 2, and 1 or less gives 0.
                int State = 0;
                if (Hp == 2) State = 1;
                else if (Hp > 2) State = 2;

                return State;
            }
            void Delete()
            {//爆発のないアニメーション
                PlaySound(1,0);
                Container.ScaleAndDestroy();
            }
        }

    }
}
