/*
 * Sets GameManager's SubskillRepeat flag. Particles go on team positions 1–3 only, and slot 0 gets
 * none.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class RestorationSkill : LeaderSkill
    {

        protected override void BeginAction()
        {
            GameManager.action.SubskillRepeat = true;
        }

        protected override void AfterEffect()
        {
            PieceManager.action.InstantiateParticle(teamPos[1], PARTICLE.UP, -5f);
            PieceManager.action.InstantiateParticle(teamPos[2], PARTICLE.UP, -5f);
            PieceManager.action.InstantiateParticle(teamPos[3], PARTICLE.UP, -5f);
        }
    }
}
