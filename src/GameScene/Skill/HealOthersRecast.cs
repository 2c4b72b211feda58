/*
 * Shortens the other members' remaining recast turns by num and plays one particle at each of
 * three fixed positions. As with the leader version, num 0 skips the effects but still finishes
 * and clears the skill-launch flag.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;


namespace GameScene.Skill
{
    public class HealOthersRecast : SubSkill
    {
        void Start(){

        }

        public override void Action(int num)
        {
            // Returns early so that a zero amount produces no sound or particle, though the flag
            // is still reset.
            if (num == 0)
            {
                FinishSkill();
                SkillManager.skillMana.isSkillLaunch = false;
                return;
            }
            PieceManager.action.LoadParticle(35);
            SkillManager.skillMana.ChangeSubRestTurn(num);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery, 1f);
            // The three particles share x = -4.85 and are stacked at y 1.11, 2.51 and 4.01.
            PieceManager.action.InstantiateParticle(new Vector2(-4.85f, 1.11f), 35, -5f);
            PieceManager.action.InstantiateParticle(new Vector2(-4.85f, 2.51f), 35, -5f);
            PieceManager.action.InstantiateParticle(new Vector2(-4.85f, 4.01f), 35, -5f);
            FinishSkill();
            SkillManager.skillMana.isSkillLaunch = false;
        }
    }
}
