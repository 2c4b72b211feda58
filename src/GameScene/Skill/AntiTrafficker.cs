/*
 * A leader skill with only a constructor; all behaviour comes from LeaderSkill.
 */
using UnityEngine;
using UnityEngine.UI;
using GameScene.Manager;

namespace GameScene.Skill
{
    public class AntiTrafficker : LeaderSkill
    {
        public AntiTrafficker()
        {
        }
    }
}
