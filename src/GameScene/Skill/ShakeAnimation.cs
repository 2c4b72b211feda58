/*
 * Shakes the object it is attached to from side to side and reports when the shake ends.
 * ShakePieces records the start position and starts the first phase. Update moves the object 3
 * units per frame, in phases of 3 frames. After 8 phases it calls the skill's AfterEachAnimation
 * with the piece index if a skill was given. Only for the shake marked last, it then calls the
 * skill's AfterAnimation or the AnimationAfter delegate. Finally it restores the position and
 * removes itself.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class ShakeAnimation : Grid
	{
        private int piecenumber;
        /// <summary>
        /// Frames per phase; with moveperframe 3, each phase moves 9 units.
        /// </summary>
        private int cycle = 3;
        private bool last;
		/// <summary>
		/// Number of phase pairs; the shake ends when cyclecount reaches shaketime*2 = 8.
		/// </summary>
		private int shaketime = 4;
        private int count=0;
        private int cyclecount = 0;
        private float moveperframe = 3;
        private int n;
        private Vector3 originalposition;
        private SubSkill skill;
        [HideInInspector]
        public ScreenMaskManager MaskManager;
        [HideInInspector]
        public PieceAnimationPostProcessing AnimationAfter;
		public ShakeAnimation()
		{
		}
        void Update()
        {
            if (count > 0)
            {
                moveright();
                count--;
                if (count == 0)
                {
                    cyclecount++;
                    // Phases run right, left, left, right, right, left, left, right. The offset
                    // goes 0, 9, 0, -9, 0, 9, 0, -9, 0 and ends where it began.
                    if (shaketime*2 == cyclecount)
                    {
                        count = 0;
                        if (skill != null)
                        {
                            skill.AfterEachAnimation(piecenumber);
                        }
                        if (last)
                        {
                            if (skill != null)
                            {
                                skill.AfterAnimation();
                            }
                            else
                            {
                                AnimationAfter();
                            }
                        }
                        gameObject.transform.localPosition = originalposition;
                        // Destroy removes this component at the end of the frame, so the count set
                        // below is not used again.
                        Destroy(this);
                    }
                    if (cyclecount % 2 == 0)
                    {

                        count = cycle;
                    }
                    else
                    {

                        count = -cycle;
                    }
                }
            }
            else if (count < 0)
            {
                moveleft();
                count ++;
                if (count == 0)
                {
                    cyclecount++;
                    if (shaketime*2 == cyclecount)
                    {
                        count = 0;
                        skill.AfterAnimation();
                    }
                    if (cyclecount % 2 == 0)
                    {

                        count = -cycle;
                    }
                    else
                    {

                        count = cycle;
                    }
                }
            }
        }private void moveleft()
        {
            // Translate moves along the object's local x axis by default.
            transform.Translate(Vector3.right * -moveperframe);
        }
        private void moveright()
        {
            transform.Translate(Vector3.right * moveperframe);
        }
        public void ShakePieces(int i, bool b,SubSkill s)
        {
            originalposition = gameObject.transform.localPosition;
            count = cycle;
            cyclecount = 0;
            piecenumber = i;
            last = b;
            skill = s;
        }
        public void ShakePieces(int i, bool b)
        {
            originalposition = gameObject.transform.localPosition;
            count = cycle;
            cyclecount = 0;
            piecenumber = i;
            last = b;
            skill = null;
            // Without a skill, the piece is raised above the mask here; with a skill, raising is
            // left to the skill's AfterEachAnimation.
            MaskManager.PieceUp(piecenumber);
        }
    }
}
