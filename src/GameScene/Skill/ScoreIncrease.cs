/*
 * Scales the current puzzle score by a percentage. Chosen rejects every cell, so the base Action
 * never picks anything. The work happens in GetNumber, which the base Action calls while capping
 * the pick count. It rescales the score, plays a sound and a particle, and ends the skill. The
 * base Action then sees no candidates and calls FinishSkill again.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class ScoreIncrease : RandomSubSkill
    {
        int j;
        // Use this for initialization
        void Start()
        {
            PieceManager.action.LoadParticle(35);
        }
        public override bool Chosen(int i)
        {
            return false;
        }
        public override void Act(int i)
        {
        }

        public override int GetNumber(int n) 
        {
            int score = GameManager.action.PuzzleScore;

            // Integer arithmetic multiplies before dividing. Example: score 1234 with n 150 gives
            // 185100 / 100 = 1851, and with n 50 gives 617.
            score = score * n/100;
			GameManager.action.PuzzleScore = score;
			AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery);
			PieceManager.action.InstantiateParticle(new Vector2(
				9.5f,
				3.75f), 
				32, 
				-5, 
				null
			);
            FinishSkill();
            j = n;
            return j;
        }

        public override void AfterEachAnimation(int i)
        {
        }
        public override void AfterAnimation()
        {
        }
        /// <summary>
        /// Drops pieces before clearing particles, restoring Playing and hiding the mask.
        /// </summary>
        public override void FinishSkill()
        {
			
			PieceManager.action.DropPiece(0.38f);
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
    }
}
