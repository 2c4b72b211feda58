/*
 * Collects a fixed number of board indices from player taps for a skill that needs input. Operate
 * arms it with the count and a hit flag, resets the selection counter and puts the game into
 * WaitingInputInSkill. While running, Update turns a touched piece into an index, asks
 * skill.Chosen whether it may be picked, and toggles it into or out of the Chosen array with the
 * matching animations. When the count is reached, input stops and skill.AfterChoose receives the
 * array and the count. Start must have allocated Chosen before the first tap.
 */
using System;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{

    ///<summary>
    ///タップして指定するとき用の駒取得クラス
    ///</summary>

    public class TapGetter : PieceGetterForSkill
    {
        /// <summary>
        /// Selected indices in pick order; only the first i entries are valid.
        /// </summary>
        int[] Chosen;
        /// <summary>
        /// Number of pieces selected so far, which is also the next free slot in Chosen.
        /// </summary>
        int i;
        /// <summary>
        /// Target count set by Operate; the local num inside Update is a separate variable.
        /// </summary>
        int num;
        /// <summary>
        /// Chooses between the hit and plain choose/unchoose animations.
        /// </summary>
        bool hit;
        bool running;
        /// <summary>
        /// Set on press and cleared once a tap is handled, so holding the button processes the
        /// piece only once per press.
        /// </summary>
        bool ishold;
        GameObject pointer;

        // Use this for initialization
        void Start()
        {
            Chosen = new int[Grid.width * Grid.height];
        }

        // Update is called once per frame
        void Update()
        {

            if (running)
            {

                // On press the touched object is looked up once and kept only if its name contains
                // "Piece".
                if (Input.GetMouseButtonDown(0))
                {
                    ishold = true;
                    if (pointer == null)
                    {
                        pointer = GameObject.Find("Manager").GetComponent<PieceManager>().pieceTouchChecker(Input.mousePosition);
                    }
                    if (pointer != null && !pointer.gameObject.name.Contains("Piece"))
                    {
                        pointer = null;
                    }
                }

                else if (Input.GetMouseButton(0) && ishold)
                {

                    if (pointer != null)//ピースをタッチしているなら
                    {
                        Piece piece = pointer.GetComponent<Piece>();
                        int num = (int)(piece.Position.x * Grid.width + piece.Position.y);//位置と取得数から番号割り出し
                        Debug.Log("" + num);

                        ishold = false;

                        // j is the slot of num among the first i entries, or -1 if it is not
                        // selected yet.
                        int j = check(Chosen, num, i);//新しく押したピースかどうか判定


                        if (j == -1)//新しく押したとき
                        {
                            if (skill.Chosen(num, i, Chosen))//もし生成条件を満たしているなら
                            {

                                if (hit)
                                {
                                    anim.choosewithhit(num);//演出をかける
                                }
                                else
                                {
                                    anim.choose(num);
                                }
                                Chosen[i] = num;
                                Debug.Log("" + i);
                                i++;

                                if (i == this.num)//指定した個数集まり切ったとき
                                {
                                    running = false;//動作終了
                                    pointer = null;
                                    anim.choosefinish();
                                    skill.AfterChoose(Chosen, this.num);
                                }
                            }
                        }
                        else//一回チェックしているとき、選択解除を行う
                        {
                            if (hit)
                            {
                                anim.unchoosewithhit(num);
                            }
                            else
                            {
                                anim.unchoose(num);
                            }
                            // Deselecting closes the gap. Example: with Chosen = [4, 7, 9], i = 3
                            // and 7 deselected (j = 1), i becomes 2 and Chosen[1] takes 9, leaving
                            // [4, 9].
                            i--;
                            for (int a = j; a < i; a++)//今回のを取り消した分ずらす
                            {
                                Chosen[a] = Chosen[a + 1];
                            }
                        }
                    }
                }
                else if (Input.GetMouseButtonUp(0))
                {
                    // Releasing clears the pointer so the next press looks up a fresh object.
                    ishold = false;
                    pointer = null;
                }
            }
        }

        /// <summary>
        /// Linear search over the first i entries that returns the first matching slot, or -1.
        /// </summary>
        int check(int[] array, int num, int i)//すでに指定したピースか判定かける関数
        {
            for (int a = 0; a < i; a++)
            {
                if (num == array[a])
                {
                    return a;
                }
            }
            return -1;
        }

        /// <summary>
        /// Resets i to 0 so each activation starts with an empty selection; older Chosen contents
        /// beyond i are ignored.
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
    }
}
