/*
 * Hits one random gimmick in State once and every boss piece num times. Action scans the board,
 * builds a jagged target list and starts the particles. AfterEachAnimation lifts the targets for
 * the first two waves. AfterAnimation lowers them, runs SkillAction on the gimmick and deals the
 * boss damage. For example, num 3 with bosses at 10 and 40 and a gimmick at 25 gives xs[0] = {25,
 * 10, 40}, x = 3, and xs[1] = xs[2] = {10, 40}, so each boss takes three SkillDamage calls.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class MoveGimmickActionBoss : SubSkill
    {

        public PieceManager.PieceState State;

        public bool powerfulHit = false;

        /// <summary>
        /// Holds one row per wave: row 0 is the gimmick (if any) followed by every boss, and later
        /// rows hold the bosses only.
        /// </summary>
        private int[][] xs;
        /// <summary>
        /// The length of row 0, equal to the number of bosses plus one when a gimmick was picked.
        /// </summary>
        private int x;
        /// <summary>
        /// The num passed to Action, reused as the number of damage calls per boss.
        /// </summary>
        private int n;
        /// <summary>
        /// The chosen gimmick cell, or -1 when no cell is in State.
        /// </summary>
        private int gim;
        public override void Action(int num)
        {
            var boss = new int[Grid.width*Grid.height];
            var index = 0;
            var gims = new int[Grid.width * Grid.height];
            var index2 = 0;
            n = num;
            for (int i = 0; i < Grid.width*Grid.height; i++)
            {
                if (PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].isBoss)
                {
                    boss[index] = i;
                    index++;
                }
                if (PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == State)
                {
                    gims[index2] = i;
                    index2++;

                }
            }

            // Nothing happens if num is 0 or if the board has neither a boss nor a matching
            // gimmick.
            if (num == 0 || ((index2 == 0) && (index == 0)))
            {
                FinishSkill();
                return;
            }
            
            // Random.Range on ints excludes index2, so any found gimmick can be picked and nothing
            // past the list end is reached.
            if(index2 == 0)gim = -1;  else
            {
                gim = gims[Random.Range(0, index2)];
            }
            xs = new int[num][];
            if (gim >= 0)
            {
                x = index + 1;
                xs[0] = new int[index+1];
                xs[0][0] = gim;
                for (int i = 0; i < index; i++)
                {
                     xs[0][i+1]=boss[i]; 
                }
            }
            else
            {
                x = index;
                xs[0] = new int[index];
                for (int i = 0; i < index; i++)
                {
                    xs[0][i]=boss[i]; 
                }
            }

            for (int i = 1; i < num; i++)
            {
                xs[i] = new int[index];
                for (int j = 0; j < index; j++)
                {
                    xs[i][j] = boss[j];
                }
            }

            // Reaching this point with no bosses means a gimmick exists, so a single particle on
            // xs[0] hits just that gimmick.
            if (index == 0)
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs[0], 1,this, ParticleManager.SkillParticle.hit);
            }
            else
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, num, this,
                    ParticleManager.SkillParticle.hit);
            }
        }

        
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs[0], x);
            if (gim >= 0)
            {
                PieceManager.PieceMap[gim].SkillAction();
                for (int j = 1; j < x; j++)
                {
                    for (int i = 0; i < n; i++)
                    {
                        // Each hit re-reads the cell, because a boss can be removed by earlier
                        // damage in the same loop.
                        if(PieceManager.PieceMap[xs[0][j]])
                        PieceManager.PieceMap[xs[0][j]].SkillDamage();
                    }
                }
            }
            else
            {
                for (int j = 0; j < x; j++)
                {
                    for (int i = 0; i < n; i++)
                    {
                        if(PieceManager.PieceMap[xs[0][j]])
                        PieceManager.PieceMap[xs[0][j]].SkillDamage();
                    }
                }
            }

            FinishSkill();
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
        public override void AfterEachAnimation(int i)
        {
            // Wave 0 lifts only the gimmick when there is one, otherwise all the bosses; wave 1
            // then lifts the whole of row 0.
            if (i == 0)
            {
                if (gim >= 0)
                {
                    SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[0][0]);
                }
                else
                {
                    SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[0],x);
                }
            }
            else if (i == 1)
            {
                if (gim >= 0)
                    SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[0], x);
            }
        }

        bool check(int[] array, int num,int i)
        {
            for (int j = 0; j < i; j++)
            {
                if (num == array[j]) return false;
            }

            return true;
        }
    }
}
