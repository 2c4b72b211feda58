/*
 * Deletes one random gimmick in State and up to num distinct random pieces in State1. Action
 * collects both kinds of cell, picks the targets into xs with the gimmick first, and starts the
 * particles. The callbacks lift each target. AfterAnimation lowers and deletes them and refills
 * the board once. For example, num 2 with State1 cells {5, 12, 30} and gimmick 7 might pick {30,
 * 5}, which is shifted to {7, 30, 5} with x = 3.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using Random = UnityEngine.Random;

namespace GameScene.Skill
{
    public class MoveGimmickAndPieceDelete : SubSkill
    {
        public PieceManager.PieceState State;
        public PieceManager.PieceState State1;
        public bool powerfulHit = false;

        /// <summary>
        /// The gimmick cell to delete, or -1 when there is none or num is 0.
        /// </summary>
        int gim;
        private int x;
        /// <summary>
        /// Sized to the whole board and reused between calls; only the first x entries are
        /// meaningful.
        /// </summary>
        private int[] xs=new int[Grid.height*Grid.width];
        public override void Action(int num)
        {
            // Records which positions in allDelete have already been drawn. It is sized by the
            // original num, and num is only ever clamped down.
            var delete =new int [num];
            
            
            var allDelete=new int[Grid.width*Grid.height];
            var index = 0;
            var gimIndex = new int[Grid.width * Grid.height];
            var gimIndex2 = 0;
            for (int i = 0; i < Grid.width * Grid.height; i++)
            {
                var p = PieceManager.PieceMap[i];
                if (p && p.state == State)
                {
                    gimIndex[gimIndex2] = i;
                    gimIndex2++;
                }
                if (p && p.state == State1)
                {
                    allDelete[index] = i;
                    index++;
                }
            }

            if (gimIndex2 == 0||num==0)
            {
                gim = -1;
            }
            else
            {
               gim = gimIndex[Random.Range(0, gimIndex2)];
            }

            // Clamped to the number of State1 cells, so the distinct-draw loop below can always
            // finish.
            if (index <= num)
            {
                num = index;
            }

            for (int i = 0; i < num;)
            {
                var j=Random.Range(0, index);
                // A draw that repeats one of the first i picks is thrown away and redrawn. Entries
                // past i are never compared, so the array's initial zeros do not matter.
                if (!check(delete, j, i)) continue;
                xs[i] = allDelete[j];
                delete[i] = j;
                i++;
            }

            if (gim >= 0)
            {
                x = num+1;
                // Moves the picks up by one slot to free xs[0] for the gimmick.
                for (int i = num; i >=1; i--)
                {
                    xs[i] = xs[i - 1];
                }
                xs[0] = gim;
                if (powerfulHit)
                {
                    SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs,num+1,this, ParticleManager.SkillParticle.powerfulhit);
                }
                else
                {
                    SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, num+1,this, ParticleManager.SkillParticle.hit);
                }
            }
            else
            {
                x = num;
                if (powerfulHit)
                {
                    SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, num,this, ParticleManager.SkillParticle.powerfulhit);
                }
                else
                {
                    SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, num,this, ParticleManager.SkillParticle.hit);
                }
            }
        }
        public override void AfterEachAnimation(int i)
        {
            // Step 0 lifts the gimmick when there is one; every other step lifts the piece at
            // xs[i].
            if (i == 0 && gim >= 0)
            {
                SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(gim);
            }
            else
            {
                SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
            }
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int j = 0; j < x; j++)
            {
                // Slot 0 holds the gimmick only when gim is not negative; otherwise every slot is
                // an ordinary piece.
                if (gim >= 0 && j == 0)
                {
                    SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(gim);
                    PieceManager.PieceMap[gim].SkillDelete();
                }
                else
                {
                    DestroyPiece(xs[j]);
                }
            }
            // The board is refilled once, after all the targets have been removed.
            PieceManager.action.DropPiece(0.38f);
            FinishSkill();
        }
        
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }

        /// <summary>
        /// Returns false if num is among the first i entries of array, so a duplicate is rejected.
        /// </summary>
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
