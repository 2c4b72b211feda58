/*
 * Raises the puzzle score rate to 1 + EffectValue / 100. For example 20 gives 1.2.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class ScoreUp : LeaderSkill
    {
        protected override void BeginAction()
        {
            GameManager.action.puzScoRate = 1f + EffectValue / 100f;
        }

        protected override void AfterEffect()
        {
            PieceManager.action.InstantiateParticle(ScoreNumberPos, PARTICLE.UP, -5f);
        }
    }
}
