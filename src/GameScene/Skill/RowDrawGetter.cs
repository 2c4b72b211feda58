/*
 * Lets the player drag across the board to pick a chain of cells, each exactly Grid.height indices
 * from the one before it. Operate resets the selection, shows the image and puts the game into
 * WaitingInputInSkill. While running, Update follows the held mouse and adds each new piece that
 * passes Choosable. Moving back onto the previous pick undoes the latest one. The Chosen array and
 * its count go to skill.AfterChoose when num picks are reached, or when the button is released
 * with at least one pick.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class RowDrawGetter : PieceGetterForSkill
    {
        /// <summary>
        /// Chosen holds board indices in pick order, i counts the picks so far and num is the
        /// target count.
        /// </summary>
        int[] Chosen;
        int i;
        int num;
        bool running;

        bool hit;
        bool ishold;
        GameObject pointer;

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
                    // A drag counts only if the button was pressed while selection was running.
                    ishold = true;
                }
                else if (Input.GetMouseButton(0) && ishold)
                {

                    pointer = GameObject.Find("Manager").GetComponent<PieceManager>().pieceTouchChecker(Input.mousePosition);
                    // Only objects whose name contains "Piece" are treated as pieces.
                    if (pointer != null && !pointer.gameObject.name.Contains("Piece"))
                    {
                        pointer = null;

                    }
                    if (pointer != null)
                    {

                        Piece pc = pointer.GetComponent<Piece>();
                        // Index is Position.x * Grid.width + Position.y; for example, with
                        // Grid.width 9, position (2, 4) gives 22.
                        int num1 = (int)(pc.Position.x * Grid.width + pc.Position.y);

                        // Gives the position of num1 in the current picks, or -1 if it is not
                        // picked yet.
                        int checkresult = check(Chosen, num1, i);
                        
                        if (checkresult == -1)
                        {
							if (Choosable(num1, i, Chosen)){
                                anim.GetComponent<DesignationSkillAnimationManager>().choose(num1);
                                Chosen[i] = num1;
                                i++;
                                // Reaching the target ends input at once, even while the button is
                                // still held.
                                if (i == num)
                                {
                                    running = false;
                                    ishold = false;
                                    pointer = null;
                                    anim.choosefinish();
                                    skill.AfterChoose(Chosen,num);
                                    return;
                                }
                            }
                        }
                        else if (checkresult == i - 2)
                        {
                            anim.GetComponent<DesignationSkillAnimationManager>().unchoose(Chosen[i - 1]);
                            i--;
                            // If only one pick would remain, it is dropped too and the hold ends,
                            // so the chain starts again from nothing.
                            if (i == 1)
                            {
                                ishold = false;
                                i--;
                                anim.GetComponent<DesignationSkillAnimationManager>().unchoose(Chosen[0]);
                            }
                        }
                    }


                }
                else if (Input.GetMouseButtonUp(0))
                {

                    ishold = false;
                    pointer = null;
                    // Releasing with no picks keeps selection running, so the player can start a
                    // new drag.
                    if (i != 0)
                    {
                        running = false;

                        anim.choosefinish();
                        skill.AfterChoose(Chosen,i);
                    }
                }
            }
        }
		
        /// <summary>
        /// Must be called before Update does anything. Resetting i makes later picks overwrite the
        /// entries left from an earlier use.
        /// </summary>
        public override void Operate(int n, bool h)
        {
            hit = h;
            i = 0;
            num = n;
            running = true;
            anim.imageappear();
            GameManager.curState = GameState.WaitingInputInSkill;
        }

        private int check(int[] array, int num, int i)
        {
            int j;
            for (j = 0; j < i; j++)
            {
                if (num == array[j])
                {
                    return j;
                }
            }
            return -1;
        }

        /// <summary>
        /// The cell must be occupied and accepted by the skill. It must also be the first pick or
        /// exactly Grid.height indices before or after the last pick; for example, with Grid.height
        /// 9, after 20 only 11 or 29 qualify.
        /// </summary>
        private bool Choosable(int a,int b, int[] c)
        {
            return PieceManager.PieceMap[a] != null && skill.Chosen(a,b,c) && (b == 0 || a == c[b - 1] + Grid.height || a == c[b - 1] - Grid.height);
        }


    }
}
