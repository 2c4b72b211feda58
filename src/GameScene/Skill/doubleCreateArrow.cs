/*
 * Rolls for arrows during play. PreAction finds the PieceManager, BeginAction stores EffectValue
 * as a percent chance, and Update checks the manager's arrowFlag each frame. When the flag is set,
 * it rolls once, turns one random normal piece into a horizontal or vertical arrow on success, and
 * then clears the flag so each raise gives exactly one roll.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class doubleCreateArrow : LeaderSkill
    {
        /// <summary>
        /// Percent chance out of 100. It is 0 until BeginAction runs, so no roll succeeds before
        /// then.
        /// </summary>
        private int probability;
        private PieceManager pm;

        protected override void PreAction()
        {
            // Update reads the manager from the first frame, before the board is up and BeginAction runs.
            pm = FindObjectOfType<PieceManager>();
        }

        protected override void BeginAction()
        {
            probability = EffectValue;
        }

        void Update()
        {
            if (pm.arrowFlag)
            {
                // Random.Range(0, 100) returns 0 to 99, so 30 succeeds on 30 values and 100 always
                // succeeds.
                if (probability > Random.Range(0, 100))
                {
                    CreateArrow();
                }
                pm.arrowFlag = false;
            }
        }
        void CreateArrow()
        {
            // Fills the first n slots with indexes of cells holding a normal piece. If there are
            // none, the board is left unchanged.
            var num = new int[Grid.width * Grid.height];
            var n = 0;

            for (int i = 0; i < Grid.width * Grid.height; i++)
            {
                if (Chosen(i))
                {
                    num[n] = i;
                    n++;
                }
            }
            if (n == 0)
            {
                return;
            }
            var id = Random.Range(0, n);
            // The integer overload excludes 2, giving 0 or 1 with equal odds.
            var arrows = Random.Range(0, 2);

            if (arrows == 0)
            {
                PieceManager.PieceMap[num[id]].ChangeState(PieceManager.PieceState.arrowHorizontal, 1);
            }
            else
            {
                PieceManager.PieceMap[num[id]].ChangeState(PieceManager.PieceState.arrowVertical, 1);
            }
        }

        private bool Chosen(int point)
        {
            Piece piece = PieceManager.PieceMap[point];
            return piece != null && piece.State == PieceManager.PieceState.normal;
        }
    }
}
