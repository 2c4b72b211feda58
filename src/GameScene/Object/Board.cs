/*
 * Board tile gimmick that loses one Hp per hit and picks its damage sprite from the Hp left. At
 * zero it marks itself dead once and hands its container to the target-and-die check.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
    public class Board : FixCore
    {
        public override void PowerDamage()
        {
            getDamage();
        }


        public override void SkillDelete()
        {
            Hp = 0;
           getDamage();
        }

        void getDamage()
        {
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5);
            PlaySound(0, 0);
            Hp -= 1;
            if (Hp <= 0)
            {
                if(dead) { return; }
                dead = true;
                if(State == GimmickManager.FixGimmickState.board)
                {
                    Id = 109;
                }
                Container.CheckTargetAndDie();
            }
            else
            {
                // Sprites are indexed by remaining Hp minus one, so Hp 2 shows mySprites[1].
                Render.sprite = mySprites[Hp - 1];
            }
        }






    }
}
