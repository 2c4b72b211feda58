/*
 * Converts up to EffectValue pieces in either of two gimmick states into the ForGimmick piece,
 * chosen at random without repeats. It scans the whole grid for candidates and caps the count at
 * the number found. If nothing matches or EffectValue is 0, the effect is cancelled before any
 * change.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class StartConvertGimmickDouble : LeaderSkill
    {
        public PieceManager.PieceState targetGimmick;
        public PieceManager.PieceState targetGimmick2;
        public PieceManager.SummonType ForGimmick;

        protected override void BeginAction()
        {
            // Will hold distinct map cells. The duplicate check looks at these values directly.
            int[] target;

            var type = new int[Grid.width * Grid.height];
            var numberoftype = 0;
            //通常ピース判別
            for (var i = 0; i < Grid.width * Grid.height; i++)
            {
                // Either of the two serialized states qualifies a cell.
                if (PieceManager.PieceMap[i].state == targetGimmick ||
                    PieceManager.PieceMap[i].state == targetGimmick2)
                {
                    type[numberoftype] = i;
                    numberoftype++;
                }
            }

            int changeGimmickCount;
            // Takes the smaller of the count found and EffectValue. With 7 found and EffectValue
            // 3, three change.
            if (numberoftype <= EffectValue)
            {
                changeGimmickCount = numberoftype;
            }
            else
            {
                changeGimmickCount = EffectValue;
            }

            target = new int[changeGimmickCount];

            // Returns before the random loop, so an empty candidate list never reaches
            // Random.Range(0, 0).
            if (changeGimmickCount == 0 || EffectValue == 0)
            {
                BeginEffect = false;
                return;
            }

            for (var i = 0; i < changeGimmickCount; i++)
            {
                int j;
                do
                {
                    // Retries until type[j] is a cell not already in target. Because the count is
                    // capped, enough distinct cells exist.
                    j = Random.Range(0, numberoftype);
                } while (check(target, type[j], i) == false);

                target[i] = type[j];
            }

            for (var i = 0; i < changeGimmickCount; i++)
            {
                var piece = PieceManager.PieceMap[target[i]];
                // Rebuilds each chosen piece in place at its position, using the piece data looked
                // up by the ForGimmick value.
                piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData((int)ForGimmick), false);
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
