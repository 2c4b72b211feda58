/*
 * Lowers the puzzle score rate to 1 − EffectValue / 100. For example 20 gives 0.8.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class ScoreDown : LeaderSkill
    {
        protected override void BeginAction()
        {
            GameManager.action.puzScoRate = 1f - EffectValue / 100f;
        }

        protected override void AfterEffect()
        {
            PieceManager.action.InstantiateParticle(ScoreNumberPos, PARTICLE.BAD, -5f);
        }
    }
}
