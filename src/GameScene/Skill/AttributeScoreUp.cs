/*
 * Sets the puzzle score rate from the attribute count. The rate is set in AfterEffect, because
 * BeginAction does nothing.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class AttributeScoreUp : LeaderSkill
    {
        public StageManager.Aff Attribute;

        protected override void BeginAction()
        {

        }

        protected override void AfterEffect()
        {
            // EffectValue 5 with 4 matching members gives 1 + 20 / 100 = 1.2.
            GameManager.action.puzScoRate = 1f + EffectValue * NumOfAttribute(Attribute) / 100f;
            PieceManager.action.InstantiateParticle(ScoreNumberPos, PARTICLE.UP, -5f);
        }
    }
}
