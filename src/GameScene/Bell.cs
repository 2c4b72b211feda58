/*
 * Collects hits during a turn and acts once at UnlimitedEndOfTurn. Any hit sets isDamage and
 * BellBool. If isDamage is set at turn end, the bell plays a sound, calls Get2NearPieceAndChange
 * around LastPos with state Tg[0] and clears BellBool, so several hits in one turn cause a single
 * change. SkillDelete instead removes the bell with a particle.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene
{
    namespace Object
    {

        public class Bell : Gimmick
        {
            //フォルト生成時に親：動作を変更
            public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
            {
                Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(4);
                Animator.SetBool("BellBool", false);
            }

            public override void UnlimitedEndOfTurn()
            {
                if (isDamage)
                {
                    isDamage = false;
                    PlaySound(0,0);
                    MakeSleep();
                    Animator.SetBool("BellBool", false);
                }
                // Cleared on every turn end, whether or not the bell was hit.
                isDamage = false;
            }
            public override void GimmickDamage(Piece gim = null)
            {
                DamageProcess();
            }
            public override void SkillDelete()
            {
                DestroyBel();
            }
            public override void PowerDamage(PieceManager.PieceState powerState)
            {
                DamageProcess();
            }
            public override void Damage(int matchX, int matchY)
            {
                DamageProcess();
            }




            void MakeSleep()
            {
                PieceManager.action.Get2NearPieceAndChange(LastPos, (PieceManager.PieceState)Tg[0]);
            }

            void DestroyBel()
            {
                PlaySound(0,1);
                PieceManager.action.InstantiateParticle(Position, Pa[0], -5);
                Container.ScaleAndDestroy();
            }


            /// <summary>
            /// Only marks the hit and starts the animation; the change itself waits for turn end.
            /// </summary>
            void DamageProcess()
            {
                PlaySound(2,2);
                PieceManager.action.InstantiateParticle(Position, Pa[1], -5);
                isDamage = true;
                Animator.SetBool("BellBool", true);
            }
        }

    }
}
