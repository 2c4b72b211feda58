/*
 * Plays skill particles over board cells in timed batches, then signals completion. Callers queue
 * batches of cell indices with PlayParticle or SimultaneousPlayParticle. Update counts frames and
 * plays one batch every few frames, reporting each to the skill's AfterEachAnimation or raising
 * its pieces itself. After the last batch it calls the skill's AfterAnimation, or lowers all
 * pieces and runs AfterAction. Calls made while a sequence runs append to the queue instead of
 * replacing it. Cell indices map to local positions as (index / height, index % height).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class ParticleManager : Grid
	{
        [SerializeField]
        private Transform ParticleParent;
        /// <summary>
        /// Frames between one batch and the next; PiecesHitStart waits interval*2+1 = 11 frames
        /// before the first batch.
        /// </summary>
        private int interval = 5;
        /// <summary>
        /// Frames to wait after the last batch before the completion callback.
        /// </summary>
        private int particleframe = 5;
        /// <summary>
        /// Index of the next batch to play; it is also the index passed to AfterEachAnimation.
        /// </summary>
        private int intervalcount=0;
        private int numberofinterval=0;
        /// <summary>
        /// Queued batches of cell indices; Type holds the particle kind at the same position.
        /// </summary>
        private List<int[]> targets;
        /// <summary>
        /// Positive: frames left until the next batch. Negative: frames left until completion.
        /// Zero: idle, so the next queue call starts a fresh sequence.
        /// </summary>
        private int count = 0;
        public enum SkillParticle
        {
            hit = 1,
            backlight,
            heart,
            powerfulhit,
            gimmickmake
        }
        private List<SkillParticle> Type;
        /// <summary>
        /// When null, per-batch raising and completion go through MaskManager and AfterAction, so
        /// both must be assigned before a call without a skill.
        /// </summary>
        private SubSkill skill=null;
        [HideInInspector]
        public ScreenMaskManager MaskManager;
        [HideInInspector]
        public SubSkill.ParticleAfterAction AfterAction;
		public ParticleManager()
		{
		}
        void Update()
        {
            // Trace with three batches: count starts at 11, so batches play on frames 11, 16 and
            // 21. After the third, count becomes -5 and completion fires on frame 26.
            if (count > 0)
            {
                count--;
                if (count == 0)
                {
                    Play(targets[intervalcount], Type[intervalcount]);
                    if (skill != null)
                    {
                        skill.AfterEachAnimation(intervalcount);
                    }
                    else
                    {
                        // Without a skill, every piece in the batch is raised above the mask as
                        // the batch plays.
                        for (int i = 0; i < targets[intervalcount].Length; i++)
                        {
                            MaskManager.PieceUp(targets[intervalcount][i]);
                        }
                    }
                    intervalcount ++;
                    if (intervalcount== numberofinterval)
                    {
                        count = - particleframe;
                    }
                    else
                    {
                        count = interval;
                    }
                }
            }
            else if (count < 0)
            {
                count++;
                if (count == 0)
                {
                    if (skill != null)
                    {
                        skill.AfterAnimation();
                    }
                    else
                    {
                        // Without a skill, the whole board's layer order is reset before
                        // AfterAction runs.
                        MaskManager.PieceDown();
                        AfterAction();
                    }
                }
            }
        }
    public void SimultaneousPlayParticle(int[] pieces,int num,SubSkill s, SkillParticle p = SkillParticle.hit)
        {
            if (count == 0)
            {
                // The first num entries are copied, so later changes to the caller's array do not
                // alter the queued batch.
                int[] sp = new int[num];
                targets = new List<int[]>();
                Type = new List<SkillParticle>();
                skill = s;

                // All pieces form one batch, so Play runs once and AfterEachAnimation is called
                // once, with index 0.
                numberofinterval = 1;
                for (int i = 0; i < num; i++)
                {
                    sp[i] = pieces[i];
                }
                targets.Add(sp);
                Type.Add(p);
            }
            else
            {
                int[] sp = new int[num];
                // Appending keeps the skill of the running sequence; s is not stored.
                numberofinterval++;
                 for (int i = 0; i < num; i++)
                {
                    sp[i] = pieces[i];
                }
                targets.Add(sp);
                Type.Add(p);
            }
            // Calling this while a sequence is running restarts the countdown and keeps
            // intervalcount, so batches already played do not run again.
            PiecesHitStart();
        }
        public void PlayParticle(int[] pieces, int num,SkillParticle particle = SkillParticle.hit)
        {
            if (count == 0)
            {
                targets = new List<int[]>();
                Type = new List<SkillParticle>();
                skill = null;
                // Each piece becomes its own batch, so pieces light up one at a time, 5 frames
                // apart.
                numberofinterval = num;
                for (int i = 0; i < num; i++)
                {
                    int[] target = new int[1];
                    target[0] = pieces[i];
                    targets.Add(target);
                    Type.Add(particle);
                }
            }
            else
            {
                numberofinterval += num;
                for (int i = 0; i < num; i++)
                {
                    int[] target = new int[1];
                    target[0] = pieces[i];
                    targets.Add(target);
                    Type.Add(particle);
                }
            }
            PiecesHitStart();
        }
        public void PlayParticle(int[] pieces, int num,SubSkill s, SkillParticle particle = SkillParticle.hit)
        {
            if (count == 0)
            {
                targets = new List<int[]>();
                Type = new List<SkillParticle>();
                skill = s;
                numberofinterval = num;
                for (int i = 0; i < num; i++)
                {
                    int[] target = new int[1];
                    target[0] = pieces[i];
                    targets.Add(target);
                    Type.Add(particle);
                }
            }
            else
            {
                numberofinterval += num;
                for (int i = 0; i < num; i++)
                {
                    int[] target = new int[1];
                    target[0] = pieces[i];
                    targets.Add(target);
                    Type.Add(particle);
                }
            }
            PiecesHitStart();
        }
        public void PlayParticle(int[][] pieces, int num,SubSkill s, SkillParticle p = SkillParticle.hit)
        {
            if(count == 0)
            {
                targets = new List<int[]>();
                Type = new List<SkillParticle>();
                skill=s;
                numberofinterval = num;
                for (int i = 0; i < num; i++)
                {
                    // Each inner array is queued as a batch itself, not copied, so the caller must
                    // not change it until it plays.
                    targets.Add(pieces[i]);
                    Type.Add(p);
                }
            }
            else
            {
                numberofinterval += num;
                for (int i = 0; i < num; i++)
                {
                    targets.Add(pieces[i]);
                    Type.Add(p);
                }
            }
            PiecesHitStart();
        }
        private void PiecesHitStart()
        {
            // With nothing queued, such as num = 0 on an idle manager, completion runs immediately
            // with no sound or particle.
            if (numberofinterval != 0)
            {
                AudioManager.PlaySoundEffect(AudioManager.GameSe.piece_select);
                if (count == 0)
                {
                    // intervalcount resets only when idle. During a run or the final countdown it
                    // keeps pointing at the next unplayed batch.
                    intervalcount = 0;
                }
                count = interval*2+1;
            }
            else
            {
                if (skill != null)
                {
                    skill.AfterAnimation();
                }
                else
                {
                    MaskManager.PieceDown();
                    AfterAction();
                }
            }
        }
        public void PlayHit(int i)
        {
            // Cell index to local position: with a height of 8, index 19 maps to column 2, row 3.
            PieceManager.action.InstantiateParticle(new Vector2(i / height, i % height), 24, -5);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.hit5);
        }
        private void Play(int[] xs, SkillParticle t)
        {
          switch(t)
                {
                    case SkillParticle.hit:
                    for (int i = 0; i < xs.Length; i++) 
                    {
                        PlayHit(xs[i]);
                    }
                       break;
                    case SkillParticle.backlight:
                    for (int i = 0; i < xs.Length; i++) 
                    {
                        PlayBackLight(xs[i]);
                    }
                    break;
                    case SkillParticle.heart:
                    for (int i = 0; i < xs.Length; i++) 
                    {
                        PlayHeart(xs[i]);
                    }
                    break;
                    case SkillParticle.powerfulhit:
                    for (int i = 0; i < xs.Length; i++) 
                    {
                        PlayPowerfulHit(xs[i]);
                    }
                    break;
                    case SkillParticle.gimmickmake:
                    for (int i = 0; i < xs.Length; i++) 
                    {
                        PlayGimmickMake(xs[i]);
                    }
                    break;
                }
        }
        public void PlayChange(int i)
        {
            PieceManager.action.InstantiateParticle(new Vector2(i / height, i % height), 12, -5);
        }
        public void PlayGimmickMake(int i)
        {
            PieceManager.action.InstantiateParticle(new Vector2(i / height, i % height), 7, -5);
        }
        public  void PlayBackLight(int i)
        {
        var vfx = Instantiate(Resources.Load("Prefabs/Particles/prefabs/skill_stanby_par")) as GameObject;

            // Any PieceEvocation component on this manager's object is removed each time a back
            // light plays.
            if (gameObject.GetComponent<PieceEvocation>())
            {
                Destroy(gameObject.GetComponent<PieceEvocation>());
            }
            // Passing false keeps the prefab's local transform, so the localPosition set below is
            // relative to ParticleParent.
            vfx.transform.SetParent(ParticleParent, false);
            // The name lets BackLightParticleDestroy find this particle by cell index.
            vfx.name = "BackLightParticle" + i;
            vfx.transform.localPosition = new Vector2(i / height, i % height);
            vfx.GetComponent<ParticleSystem>().Play();
        }
        public void PlayHeart(int i)
        {
            PieceManager.action.InstantiateParticle(new Vector2(i / height, i % height), 33, -5);
        }
        public void PlayPowerfulHit(int i)
        {
            PieceManager.action.InstantiateParticle(new Vector2(i / height, i % height), 40, -5);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.hit4);
        }
        public void HitParticleDestroy(int i)
        {
            // Looks up the child named HitParticle plus the index; nothing happens when no such
            // child exists.
            if (ParticleParent.transform.FindChild("HitParticle" + i) != null)
            {
                Destroy(ParticleParent.transform.FindChild("HitParticle" + i).gameObject);
            }
        }
        public void BackLightParticleDestroy(int i)
        {
            Destroy(ParticleParent.transform.FindChild("BackLightParticle" + i).gameObject);
        }
        public void AllParticleDelete()
        {
            // Unity defers Destroy to the end of the frame, so destroying children while iterating
            // the transform does not disturb the loop.
            foreach (Transform child in ParticleParent.transform)
            {
                Destroy(child.gameObject);
            }
        }
    }
}
