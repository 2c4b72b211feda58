/*
 * Deletes whole columns chosen by the player and then starts another sub skill. Chosen accepts an
 * occupied cell whose state passes checktype, but only if no earlier pick lies in the same column
 * (index / Grid.height). Delete marks every cell of a picked column in DeletePiece. FinishSkill
 * clears particles and calls "sugano_fire" with value 1.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class SelectDeleteVertAndSuganoFire : DesignationDeleteShape
    {

        /// <summary>
        /// 同じ列を指定し合わないようにする
        /// </summary>
        /// <param name="num"></param>
        /// <param name="i"></param>
        /// <param name="chosen"></param>
        /// <returns></returns>
        public override bool Chosen(int num, int i, int[] chosen)
        {
            return (PieceManager.PieceMap[num] != null) && checktype(PieceManager.PieceMap[num].State) && check(chosen, i, num);
        }

        public override int MaxGettable()
        {
            // Counts columns holding at least one piece that passes checktype; the break stops at
            // the first match, so each column counts once.
            int count = 0;
            for (int i = 0; i < Grid.width; i++)
            {
                for (int o = 0; o < Grid.height; o++)
                {
                    if ((PieceManager.PieceMap [i * Grid.height + o] != null) && checktype(PieceManager.PieceMap [i * Grid.height + o].State))
                    {
                        count++;
                        break;
                    }
                }
            }
            return count++;
        }

        /// <summary>
        /// Example: with Grid.height 9 and i = 22, the column starts at 18, and cells 18 to 26 get
        /// the values 8 down to 0.
        /// </summary>
        public override void Delete(int i, int j)
        {
            for (int o = 0; o < Grid.height; o++)
            {
                DeletePiece[i / Grid.height * Grid.height + o] = Grid.height - o - 1;
            }
        }

        /// <summary>
        /// Every pick gets the same particle time, Grid.height, whatever its index.
        /// </summary>
        public override int SetParticleTime(int i)
        {
            return Grid.height;
        }

        /// <summary>
        /// Returns false when num shares a column with any of the first i picks.
        /// </summary>
        private bool check(int[] array, int i, int num)
        {
            for (int j = 0; j < i; j++)
            {
                if (num / Grid.height == array[j] / Grid.height)
                {
                    return false;
                }
            }
            return true;
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            CallAnotherSubSkill("sugano_fire", 1);
        }
    }
}
