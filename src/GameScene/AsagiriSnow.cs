/*
 * Runs a boss piece that only loses Hp through GimmickDamage from a piece whose State, as an int,
 * equals Tg[0]. Each such hit removes one Hp and updates the bossChild gauge, and at zero the
 * piece is deleted.
 */
using GameScene.Manager;
using GameScene.Utility;
using UnityEngine;

namespace GameScene
{
    namespace Object
    {

        public class AsagiriSnow : Gimmick
        {
            //繝?ヵ繧ｩ繝ｫ繝育函謌先凾縺ｫ陬?ｮ茨ｼ取磁騾壹ｒ螟画峩
            public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
            {
                bossChild.Init(this,true);
                bossChild.SetHp(Hp,5f,0.1f,false);
            }
            
            public override void GimmickDamage(Piece gim = null)
            {
                if ((int)gim.State != Tg[0])return;
                Damage();
            }


            public override void BeginOfTurn()
            {

            }

            public override void EndOfTurn()
            {

            }
            void Damage()
            {
                PlaySound(0,0); PlaySound(1,1);
                Hp -= 1;
                bossChild.Damage(Hp,true);
                // Above zero the gauge returns to its idle display; at zero, dead keeps the
                // deletion to a single call.
                if (Hp <= 0)
                {
                    if (dead) return;
                    dead = true;
                    bossChild.SetHp(Hp, 5f, 0.1f, false);//Hp gauge
                    GimDelete(Id, true, 56);
                }
                else
                {
                    DamageIdleReturn();
                }
            }
            void DamageIdleReturn()
            {
                bossChild.Damage(Hp,false);
            }
        }

    }
}
