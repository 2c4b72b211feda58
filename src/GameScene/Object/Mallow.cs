/*
 * Runs a cloud that loses one Hp per match, power or gimmick hit. Each hit plays smoke and a
 * sound. Above zero it plays the CloudAppear animation, whose callback sets the sprite from
 * mySprites[Hp - 1]. At zero it shrinks away, and SkillDelete removes it at once. SaveDataFukki
 * reapplies the sprite for the current Hp.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
    public class Mallow : Gimmick
    {
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(7);
        }

        public override void SaveDataFukki()
        {
            AnimCallBack();
        }

        public override void SkillDelete()
        {
            Hp = 0;
            DeleteCloud();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            getDamage();
        }

        public override void Damage(int matchX, int matchY)
        {
            getDamage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            getDamage();
         }

        public void getDamage()//dam的話會有連續攻擊疑慮，所以開個新的
        {
            Hp--;
           
            PieceManager.action.InstantiateParticle(Position, 240, -5.0f, null);//VanishSmoke
            PlaySound(0, 0);

            if (Hp <= 0)
            {
                DeleteCloud();
                return;
            }
            else
            {
                Animator.SetTrigger("CloudAppear");
            }
        }

        public override void AnimCallBack()
        {
            // Without this check, Hp 0 would read mySprites[-1]. With Hp 2, for example,
            // mySprites[1] is shown.
            if (Hp <= 0)
            {
                return;
            }

            Render.sprite = mySprites[Hp - 1];
        }

        private void DeleteCloud()
        {
            Hp = 0;
            Container.ScaleAndDestroy(false, false, 0.3f);
        }
            
    }
}
