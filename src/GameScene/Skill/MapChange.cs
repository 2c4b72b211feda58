/*
 * Abstract base for skills that change pieces on the board. StartAction waits for the map, gathers
 * cells accepted by Chosen, then applies Change either to every candidate or to num distinct
 * random ones. Subclasses pick the filter and the change, and call StartAction as a coroutine from
 * BeginAction.
 */
using System.Collections;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public abstract class MapChange : LeaderSkill
    {
        public PieceManager.PieceState state;
        /// <summary>
        /// Decides whether cell i is a candidate. It is called once per grid cell.
        /// </summary>
        public abstract bool Chosen(int i);


        /// <summary>
        /// Applies the subclass's change to map cell i. It is called once per chosen cell.
        /// </summary>
        public abstract void Change(int i);

        /// <summary>
        /// Must run as a coroutine, because it yields until the map exists.
        /// </summary>
        protected IEnumerator StartAction(int num)
        {
            while (!GridManager.mapCreate)
            {
                yield return null;
            }

            //イベント内容
            var type = new int[Grid.width * Grid.height];
            var numberoftype = 0;
            for (var i = 0; i < Grid.width * Grid.height; i++)
            {
                if (Chosen(i))
                {
                    type[numberoftype] = i;
                    numberoftype++;
                }
            }

            // With 5 candidates and num 8, all 5 change. With 0 candidates nothing happens.
            if (numberoftype <= num) //通常ピースが個数より少ない
            {
                for (var i = 0; i < numberoftype; i++)
                {
                    Change(type[i]);
                }
            }
            else
            {
                // Reached only when numberoftype > num, so there are enough distinct indices for
                // the retry loop to end.
                var shooted = new int[num];
                for (var i = 0; i < num; i++)
                {
                    int j;
                    do
                    {
                        // Draws from 0 to numberoftype − 1 and retries while check finds a repeat.
                        j = Random.Range(0, numberoftype);
                    } while (check(shooted, j, i) == false);

                    Change(type[j]);
                    // Recorded after the change, so the next pick skips it.
                    shooted[i] = j;
                }
            }
        }

        private bool check(int[] array, int num, int i)
        {
            for (var j = 0; j < i; j++)
            {
                if (num == array[j])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
