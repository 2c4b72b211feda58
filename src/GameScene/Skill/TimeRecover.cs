/*
 * Sets the move count to the given value and plays a recovery sound and particle, but only on time
 * or evi stages. Start preloads particle 35 so that Action can instantiate it.
 */
using System;
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class TimeRecover : SubSkill
    {
        public TimeRecover()
        {
        }

        private void Start()
        {
            PieceManager.action.LoadParticle(35);
        }

        public override void Action(int num)
        {
            if (StageManager.CurStageType == StageManager.StageType.time
                || StageManager.CurStageType == StageManager.StageType.evi)
            {
                GameManager.action.MoveCount = num;
                AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery);
                PieceManager.action.InstantiateParticle(new Vector2(-4.9f, 7.5f), 35, -5f, null);
            }
            // Finishing and clearing isSkillLaunch happen even when the stage type does not match,
            // so the skill always completes.
            FinishSkill();
            SkillManager.skillMana.isSkillLaunch=false;
        }
    }
}
