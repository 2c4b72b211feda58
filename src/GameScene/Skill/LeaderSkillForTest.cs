/*
 * Once BonusBefore is set, this test skill sets MoveCount to EffectValue on move or time stages,
 * plays the recovery sound and shows a GET particle. Other stage types get nothing.
 */
using GameScene.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Skill
{
    public class LeaderSkillForTest : LeaderSkill
    {
        protected override void BeginAction()
        {
            // Runs as a coroutine, so BeginAction returns at once and the change happens later.
            StartCoroutine(StartAction(EffectValue));
        }

        private IEnumerator StartAction(int num)
        {
            // Polls every frame until the bonus phase flag turns on.
            while (!GameManager.BonusBefore)
            {
                yield return null;
            }

            // The move and time branches are identical. Stage types match at most one of them.
            if (StageManager.CurStageType == StageManager.StageType.move)
            {
                GameManager.action.MoveCount = num;
                AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery);
                PieceManager.action.InstantiateParticle(new Vector2(-4.9f, 7.5f), PARTICLE.GET, -5f);
            }

            if (StageManager.CurStageType == StageManager.StageType.time)
            {
                GameManager.action.MoveCount = num;
                AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery);
                PieceManager.action.InstantiateParticle(new Vector2(-4.9f, 7.5f), PARTICLE.GET, -5f);
            }
        }
    }
}
