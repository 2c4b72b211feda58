/*
 * BeginAction is empty, so this skill adds no action of its own to LeaderSkill.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class BombRegeneration : LeaderSkill
    {
        protected override void BeginAction()
        {
        }
    }
}
