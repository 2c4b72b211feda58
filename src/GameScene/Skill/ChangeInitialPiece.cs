/*
 * Abstract base that waits for the map, collects cells accepted by Chosen, and picks up to num
 * distinct ones at random into xs. It then stores the pick count in x and calls the subclass's
 * Act. Subclasses define Chosen to filter cells and Act to use the picks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    public abstract class ChangeInitialPiece : LeaderSkill
    {
        /// <summary>
        /// Sized for the whole grid, so any capped num fits. Only the first x entries are valid
        /// after a run.
        /// </summary>
        private int[] xs = new int[Grid.width * Grid.height];
        /// <summary>
        /// Number of valid entries in xs. It is set just before Act runs.
        /// </summary>
        private int x;
        public abstract bool Chosen(int i);

        /// <summary>
        /// Entry point for subclasses. It starts the coroutine, so the picks happen later, not
        /// during this call.
        /// </summary>
        protected void StartAction(int num)
        {
            StartCoroutine(startaction(num));
        }

        private IEnumerator startaction(int num)
        {
            // Waits frame by frame for the map, because Chosen may read PieceMap.
            while (!GridManager.mapCreate)
            {
                yield return null;
            }

            var type = new int[Grid.width * Grid.height];
            var numberoftype = 0;
            //通常ピース判別
            for (var i = 0; i < Grid.width * Grid.height; i++)
            {
                if (Chosen(i))
                {
                    type[numberoftype] = i;
                    numberoftype++;
                }
            }

            // As in MapChange, num is capped at the candidate count so the reroll loop always ends.
            num = Math.Min(num, numberoftype);
            // Holds indices into type, so it can be used to reject repeated picks. When num is 0,
            // both loops skip and Act runs with x = 0.
            var shooted = new int[num];
            for (var i = 0; i < num; i++)
            {
                int j;
                do
                {
                    // Fully qualified because System is also imported. It returns 0 to
                    // numberoftype − 1.
                    j = UnityEngine.Random.Range(0, numberoftype);
                } while (check(shooted, j, i) == false);

                // Stores the map cell, not the index into type, for Act to read.
                xs[i] = type[j];
                shooted[i] = j;
            }

            // Must be set before Act, which relies on it to know how many xs entries to use.
            x = num;
            Act();
        }

        public abstract void Act();


        /// <summary>
        /// True when num is not among the first i entries of array.
        /// </summary>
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
