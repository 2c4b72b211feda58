/*
 * Waits in its resident coroutine until GameManager reports BonusBefore, then performs the skill.
 * AfterEffect sets MoveCount to EffectValue and clears the watch flag.
 */
using GameScene.Manager;
using System.Collections;
using UnityEngine;

namespace GameScene.Skill
{
    public class LastBonusUp : LeaderSkill
    {
        protected override IEnumerator ResidentAction()
        {
            // Raised before waiting. It stays true until AfterEffect clears it.
            GameManager.LeaderSkillWatch = true;
            while (!GameManager.BonusBefore)
            {
                yield return null;
            }

            performance();
        }

        protected override void AfterEffect()
        {
            GameManager.action.MoveCount = EffectValue;
            AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery);
            PieceManager.action.InstantiateParticle(MoveCountPos, PARTICLE.HEAL, -5f);
            // Cleared last, after the moves, sound and particle are applied.
            GameManager.LeaderSkillWatch = false;
        }
    }
}
