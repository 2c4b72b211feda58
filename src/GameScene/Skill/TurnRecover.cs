/*
 * Sets MoveCount to num and plays a recovery sound and particle 35 (preloaded in Start), but only
 * on move stages. On every stage type the skill is finished and isSkillLaunch is cleared.
 */
using System;
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
    public class TurnRecover : SubSkill
    {
        public TurnRecover()
        {
        }

        private void Start()
        {
            PieceManager.action.LoadParticle(35);
        }

        public override void Action(int num)
        {
            // Unlike TimeRecover, only the move stage type qualifies.
            if (StageManager.CurStageType == StageManager.StageType.move)
            {
                GameManager.action.MoveCount = num;
                AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery);
                PieceManager.action.InstantiateParticle(new Vector2(-4.9f, 7.5f), 35, -5f, null);
            }
            FinishSkill();
            SkillManager.skillMana.isSkillLaunch=false;
        }
    }
}
