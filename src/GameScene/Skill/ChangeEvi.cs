/*
 * Chance-based skill that waits for the map, then marks up to 10 normal pieces as evi pieces. If
 * there are 10 or fewer normal pieces, all of them change. Otherwise 10 distinct ones are picked
 * at random with a reject-and-retry loop, and check() guards against duplicates.
 */
using GameScene.Manager;
using GameScene.Object;
using System.Collections;
using UnityEngine;

namespace GameScene.Skill
{
    public class ChangeEvi : LeaderSkill
    {
        protected override void BeginAction()
        {
            // EffectValue 100 always fires. Otherwise it fires when EffectValue is greater than a
            // 0–99 roll.
            if (EffectValue == 100 || EffectValue > Random.Range(0, 100))
            {
                StartCoroutine(StartAction(EffectValue));
            }
            else
            {
                BeginEffect = false;
            }
        }

        /// <summary>
        /// Returns false if num already appears among the first i entries of array. Entries from i
        /// onward are ignored, so the zero-filled tail cannot cause a false match.
        /// </summary>
        private bool check(int[] array, int num, int i)
        {
            for (int j = 0; j < i; j++)
            {
                if (num == array[j])
                {
                    return false;
                }
            }

            return true;
        }

        private IEnumerator StartAction(int num)
        {
            // Polls once per frame until GridManager reports the map is built, since PieceMap is
            // read right after.
            while (!GridManager.mapCreate)
            {
                yield return null;
            }

            // Holds indices into type, not map cells. Its size matches the fixed 10 picks below.
            var shooted = new int[10];


            // The first numberoftype entries list the map cells that hold normal pieces, in scan
            // order.
            var type = new int[Grid.width * Grid.height];
            var numberoftype = 0;
            //通常ピース判別
            for (var i = 0; i < Grid.width * Grid.height; i++)
            {
                if (PieceManager.PieceMap[i]
                    && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal)
                {
                    type[numberoftype] = i;
                    numberoftype++;
                }
            }

            // With 10 or fewer candidates every one changes, so no random pick is needed.
            if (numberoftype <= 10)
            {
                //通常ピースが10個以下
                for (var i = 0; i < numberoftype; i++)
                {
                    PieceManager.PieceMap[type[i]].ChangeState(PieceManager.PieceState.eviPiece,
                        PieceManager.PieceMap[type[i]].Type, 3);
                }
            }
            else
            {
                //通常ピースが10個より多い
                Debug.Log("おめでとうございます、ノーマルピースのうち10個に金のエビがついたよ！");

                // numberoftype is at least 11 here, so ten distinct indices exist and the retry
                // loop ends.
                for (var i = 0; i < 10; i++)
                {
                    int j;
                    do
                    {
                        // Rejection sampling. Retries until j differs from every earlier pick.
                        j = Random.Range(0, numberoftype);
                    } while (check(shooted, j, i) == false);

                    PieceManager.PieceMap[type[j]].ChangeState(PieceManager.PieceState.eviPiece,
                        PieceManager.PieceMap[type[j]].Type, 3);
                    // Recorded after the change so the next pick skips this index.
                    shooted[i] = j;
                }
            }
        }
    }
}
