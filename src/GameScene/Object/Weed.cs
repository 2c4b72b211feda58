/*
 * A weed piece whose sprite shows its Hp from 1 to 3. Each hit lowers Hp and plays the exit
 * animation. The animation callback either deletes the weed at zero Hp or shows the sprite for the
 * new Hp and plays appear. At the end of a turn in which it was not hit, the weed regrows one Hp,
 * up to 3.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Weed : Gimmick
    {
        bool isDamege;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(9);
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5, null);
        }

        /// <summary>
        /// Restores the sprite for a saved Hp through mySprites[Hp - 1], so Hp 2 shows the second
        /// sprite. Hp outside 1..3 leaves the sprite as it is.
        /// </summary>
        public override void SaveDataFukki()
        {
            if (Hp > 0 && Hp <= 3)
            {
                Render.sprite = mySprites[Hp - 1];
            }
        }

        public override void SkillDelete()
        {
            Hp = 0;
            Delete();
        }

        /// <summary>
        /// Same Hp and flag change as the other hits, but with no particle.
        /// </summary>
        public override void SkillDamage()
        {
            isDamege = true;
            Hp -= 1;
            Animator.SetTrigger("exit");
        }
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            damageProcess();
        }
        public override void GimmickDamage(Piece gim = null)
        {
            damageProcess();
        }
        public override void BeginOfTurn()
        {
            isDamege = false;
        }

        public override void Damage(int matchX, int matchY)
        {
            damageProcess();
        }
        void damageProcess()
        {
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5, null);
            isDamege = true;
            Hp -= 1;
            Debug.Log("雑草Hp " + Hp);
            Animator.SetTrigger("exit");
        }
        public override void EndOfTurn()
        {
            // Example: Hp 1 with no hit this turn becomes 2 and replays exit, so the callback
            // shows sprite index 1.
            if (!isDamege && Hp < 3)
            {
                Hp += 1;
                Animator.SetTrigger("exit");
            }
            // Clamps Hp to at most 3.
            if (Hp > 3) Hp = 3;
        }

        public override void AnimCallBack()
        {
            changeState();
        }
        void setSprite()
        {
            if (Hp > 0 && Hp <= 3)
            {
                Render.sprite = mySprites[Hp - 1];
                Animator.SetTrigger("appear");
            }
        }
        void changeState()
        {
            PlaySound(0, 0);
            // Zero or less deletes the weed; otherwise the sprite is matched to the remaining Hp.
            if (Hp <= 0)
            {
                Delete();
            }
            else
            {
                setSprite();
            }
        }

        void Delete()
        {
            PieceManager.action.InstantiateParticle(Position, Pa[0], -5, null);
            Container.ScaleAndDestroy(false, false);
        }
    }
}
