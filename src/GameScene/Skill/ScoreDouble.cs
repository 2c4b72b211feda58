/*
 * Doubles the puzzle score for a number of turns. Action sets GameManager's score multiplier to 2
 * and its turn count to the effect value, plays a sound and a particle, and ends the skill at
 * once. An effect value of 0 only ends the skill.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;


namespace GameScene.Skill
{
    public class ScoreDouble : SubSkill
    {
        // Use this for initialization
        void Start()
        {

        }

        public override void Action(int num)
        {
			// The particle is loaded before the zero check, so it is loaded even when the skill
			// does nothing.
			PieceManager.action.LoadParticle(32);
			if (num == 0)
            {//1ターンだったら効果はない
                FinishSkill();
				SkillManager.skillMana.isSkillLaunch = false;
                return;
            }
            // The multiplier and turn count live on GameManager; this class keeps no state of its
            // own.
            GameManager.action.puzScoPer = 2;
            GameManager.action.puzScoTurn = num;
            AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery);
			PieceManager.action.InstantiateParticle(new Vector2(
				9.5f,
				3.75f), 
				32, 
				-5, 
				null
			);
			
            FinishSkill();
			SkillManager.skillMana.isSkillLaunch = false;
        }
        /// <summary>
        /// Left empty because Action finishes the skill itself.
        /// </summary>
        public override void AfterAnimation()
        {
        }
    }
}
