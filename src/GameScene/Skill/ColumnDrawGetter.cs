/*
 * Collects the player's picks for an input skill by dragging across neighbouring pieces. Operate
 * resets the selection, shows the prompt and switches the game to WaitingInputInSkill. Update then
 * tracks the mouse each frame, adds accepted pieces to Chosen and lets the player undo by dragging
 * back. The selection ends when num pieces are reached, or on release with at least one piece.
 * Either way it calls the skill's AfterChoose with the array and the count.
 */
using UnityEngine;
using System.Linq;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class ColumnDrawGetter : PieceGetterForSkill
    {
        /// <summary>
        /// Board-size buffer; only the first i entries belong to the current selection, and i is
        /// the running count.
        /// </summary>
        private int[] Chosen;
        private int i;
        private int num;
        private bool running = false;
        private bool hit;
        private GameObject pointer;
        private bool ishold = false;

        void Start()
        {
            Chosen = new int[Grid.width * Grid.height];
        }

        void Update()
        {
            if (running)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    ishold = true;
                }
                else if (Input.GetMouseButton(0) && ishold)
                {
                    pointer = GameObject.Find("Manager").GetComponent<PieceManager>().pieceTouchChecker(Input.mousePosition);
                    // Objects under the pointer whose name lacks "Piece" are ignored.
                    if (pointer != null && !pointer.gameObject.name.Contains("Piece"))
                    {
                        pointer = null;
                    }
                    if (pointer != null)
                    {
                        Piece piece = pointer.GetComponent<Piece>();
                        // Board index built from the piece position as x * Grid.width + y.
                        int j = (int)(piece.Position.x * Grid.width + piece.Position.y);
                        int k = check(Chosen, j, i);
                        // -1 means the piece is not yet selected; it is added only if Choosable
                        // accepts it.
                        if (k == -1)
                        {
                            if (Choosable(j, i, Chosen))
                            {
                                ((Component)anim).GetComponent<DesignationSkillAnimationManager>().choose(j);
                                Chosen[i] = j;
                                i++;
                                // Reaching num ends the drag at once, without waiting for release.
                                if (i == num)
                                {
                                    running = false;
                                    ishold = false;
                                    pointer = null;
                                    anim.choosefinish();
                                    skill.AfterChoose(Chosen, num);
                                }
                            }
                        }
                        else if (k == i - 2)
                        {
                            ((Component)anim).GetComponent<DesignationSkillAnimationManager>().unchoose(Chosen[i - 1]);
                            // The pointer is back on the piece before the last one, so the last
                            // pick is undone. If only one pick would remain, it is dropped too and
                            // the hold ends, so a new press is needed.
                            i--;
                            if (i == 1)
                            {
                                ishold = false;
                                i--;
                                ((Component)anim).GetComponent<DesignationSkillAnimationManager>().unchoose(Chosen[0]);
                            }
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    ishold = false;
                    pointer = null;
                    // Releasing with nothing selected keeps running so the player can try again.
                    if (i != 0)
                    {
                        running = false;
                        anim.choosefinish();
                        skill.AfterChoose(Chosen, i);
                    }
                }

            }
        }

        public override void Operate(int n, bool h)
        {
            hit = h;
            i = 0;
            num = n;
            running = true;
            anim.imageappear();
            GameManager.curState = GameState.WaitingInputInSkill;
        }

        /// <summary>
        /// Returns the position of num among the first i entries, or -1.
        /// </summary>
        private int check(int[] array, int num, int i)
        {
            for (int j = 0; j < i; j++)
            {
                if (num == array[j])
                {
                    return j;
                }
            }
            return -1;
        }

        /// <summary>
        /// The first pick only needs a piece the skill accepts. Each later pick must be exactly one
        /// index beside the previous one.
        /// </summary>
        private bool Choosable(int a, int b, int[] c)
        {
            if (PieceManager.PieceMap[a] != null && skill.Chosen(a, b, c))
            {
                if (b != 0)
                {
                    // Moving +1 onto an index divisible by Grid.height, or -1 onto one with
                    // remainder Grid.height - 1, would cross into the next block of Grid.height
                    // indices, so both are refused.
                    if (a == c[b - 1] + 1 && a % Grid.height != 0)
                    {
                        return true;
                    }
                    return a == c[b - 1] - 1 && a % Grid.height != Grid.height - 1;
                }
                return true;
            }
            return false;
        }

    }
}
