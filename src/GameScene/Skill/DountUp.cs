/*
 * BeginAction is empty, so this skill adds no action of its own to LeaderSkill.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class DountUp : LeaderSkill
    {
        protected override void BeginAction()
        {
        }
    }
}
