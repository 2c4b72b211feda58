/*
 * A board gimmick that turns damage into a delayed splash. Every damage entry point marks it as
 * hit and sets the animator's BellBool. At the end of the turn, a hit gimmick plays a sound,
 * clears the flag and converts its 3x3 neighbourhood to piece data 81. SkillDelete skips the
 * splash and removes the gimmick with a particle and a scale-out.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Kingyo : Gimmick
    {
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // Swaps in animator controller 4 from the piece action and starts with BellBool off,
            // so the first hit is what turns it on.
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(4);
            Animator.SetBool("BellBool", false);
        }

        /// <summary>
        /// isDamage works as a latch, so several hits within one turn still produce a single splash
        /// when the turn ends.
        /// </summary>
        public override void UnlimitedEndOfTurn()
        {
            if(isDamage)
            {
                isDamage = false;
                PlaySound(0, 0);
                MakeWater();
                Animator.SetBool("BellBool", false);
            }
            isDamage = false;
        }

        public override void GimmickDamage(Piece gim = null)
        {
            DamageProcess();
        }

        public override void SkillDelete()
        {
            Delete();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess();
        }

        public override void Damage(int matchX, int matchY)
        {
            DamageProcess();
        }

        /// <summary>
        /// Walks the 3x3 block centred on LastPos, including the gimmick's own cell. PieceMap is
        /// indexed x * Grid.Width + y, so cell (2,3) on a width-9 grid is slot 21. A normal Ready
        /// piece is reclassed to data 81, and an empty cell gets a new piece with id 81. Any other
        /// occupant is left as it is.
        /// </summary>
        void MakeWater()
        {
            int x = 0, y = 0;

            Vector3 pos = LastPos;
            x = (int)pos.x;
            y = (int)LastPos.y;
            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    if (PieceManager.checkArea(x + i, y + j))
                    {
                        Piece piece = PieceManager.PieceMap[(x + i) * Grid.Width + y + j];

                        if (piece && (int)piece.State == (int)PieceManager.PieceState.normal && piece.situation == PieceManager.PieceSituation.Ready)
                        {
                            piece.ChooseClass(piece.Position,PieceDataManager.GetPieceData(81), true, false);
                        }
                        else if (!piece)
                        {
                            PieceManager.action.PieceInstantiate(x + i, y + j, null, 81);
                        }
                    }
                }
            }
        }

        void Delete()
        {
            PlaySound(0, 0);
            PieceManager.action.InstantiateParticle(Position, 44, -5, null);
            Container.ScaleAndDestroy(false, false, 0.3f);
        }

        void DamageProcess()
        {
            PieceManager.action.InstantiateParticle(Position, 72, -5, null);
            isDamage = true;
            Animator.SetBool("BellBool", true);
        }
    }
}
