/*
 * Shortens the leader's remaining recast turns by num, with a sound and a particle. A num of 0
 * skips all effects but still finishes the skill and clears the skill-launch flag.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;

namespace GameScene.Skill
{
    public class HealLeaderRecast : SubSkill
    {
        void Start(){

        }

        public override void Action(int num)
        {
            // With nothing to heal, the skill ends at once so that the launch flag is never left
            // set.
            if (num == 0)
            {
                FinishSkill();
            SkillManager.skillMana.isSkillLaunch = false;
                return;
            }
            // The particle must be loaded before the InstantiateParticle call below uses the same
            // id.
            PieceManager.action.LoadParticle(35);
            SkillManager.skillMana.ChangeLeaderRestTurn(num);
            AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery, 1f);
            PieceManager.action.InstantiateParticle(new Vector2(-1.2f, 0.0f), 35, -5f);
            FinishSkill();
        SkillManager.skillMana.isSkillLaunch = false;
        }
    }
}
