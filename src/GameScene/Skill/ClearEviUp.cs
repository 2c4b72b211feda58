/*
 * BeginAction is empty, so this skill adds no action of its own to LeaderSkill.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
    public class ClearEviUp : LeaderSkill
    {
        protected override void BeginAction()
        {
        }
    }
}
