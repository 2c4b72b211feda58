/*
 * Base for leader skills. Action stores the effect value and fixed screen positions, runs
 * PreAction, then starts a coroutine that waits until the map exists and the game is Playing
 * before calling BeginAction. The effect animation through SkillManager, which calls back
 * AfterEffect, plays only if BeginEffect is still true. The base BeginAction clears that flag, so
 * subclasses that override BeginAction without calling base keep the animation. The helper methods
 * shorten recast turns and rest turns, with index 0 standing for the leader.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameScene.Utility;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{

    public abstract class LeaderSkill : Skill {

        private SkillManager skillManager;
        protected Vector2 MoveCountPos; //CounterPositionVector
        protected Vector2 ScoreNumberPos; //ScoreNumberPositionVector
        protected Vector2 EviPos; //Boss攻撃位置
        protected int EffectValue; //効果量

        /// <summary>
        /// Filled by Action, so AfterEffect overrides such as AllSkillDown's depend on Action
        /// having run first.
        /// </summary>
        protected Vector2[] teamPos = new Vector2[4];
        protected bool BeginEffect = true;

        protected enum ParticleNumber
        {
            Good = 35,
            PowerUp = 83,
            Bad = 58,

            recov = 43
        }

        public void Action(int num)
        {
            MoveCountPos = new Vector2(-4.9f, 7.5f);
            EviPos = new Vector2(9f, 0.1f);
            ScoreNumberPos = new Vector2(9.5f, 4);
            teamPos[0] = new Vector2(-1.2f, 0);
            teamPos[1] = new Vector2(-4.85f, 4.01f);
            teamPos[2] = new Vector2(-4.85f, 2.51f);
            teamPos[3] = new Vector2(-4.85f, 1.11f);

            EffectValue = num;
            skillManager = SkillManager.skillMana;
            PreAction();
            StartCoroutine(Begin());
        }
        protected virtual void PreAction()
        {
        }

        private IEnumerator Begin()
        {
            while (!GridManager.mapCreate)
            {
                yield return null;
            }
            while (!GameManager.CheckState(GameState.Playing))
            {
                yield return null;
            }

            BeginAction();
            if (BeginEffect)
            {
                performance();
            }

            StartCoroutine(ResidentAction());
            // The activation flag is set only after the resident coroutine starts, and it stays
            // false if the game never reaches Playing.
            TorretroSaveDataSchema.instance.leadSkillActivated = true;
        }

        protected virtual IEnumerator ResidentAction()
        {
            yield return null;
        }

        protected virtual void BeginAction()
        {
            BeginEffect = false;
        }

        protected void performance()
        {
            skillManager.LeaderSkillAct(AfterEffect);
        }

        protected virtual void AfterEffect()
        {
        }

        /////////////////////////////////////*アクションメソッド*///////////////////////////////////////
        //スキル発生回数ブースト
        protected void SkillBoost(int num)
        {
            skillManager.ChangeLeaderRestTurn(num);
            skillManager.ChangeSubRestTurn(num);
        }

        protected void SubSkillBoost(int num)
        {

            skillManager.ChangeSubRestTurn(num);
        }

        protected void SubSkillBoost(int num, int No)
        {
            if (No >= StageManager.SubSkill.Length)
            {
                return;
            }

            // Index 0 routes to the leader's rest turn and any other valid index to that sub
            // skill; indices at or beyond SubSkill.Length are ignored.
            if (No != 0)
            {
                skillManager.ChangeSubRestTurn(num, No);
            }
            else {
                skillManager.ChangeLeaderRestTurn(num);
            }
        }

        //スキルリキャスト減少
        protected void SkillRecastShoten(int num)
        {
            // Recast turns never drop below 1; for example, 3 with num 5 becomes 1, and 7 with num
            // 2 becomes 5. The leader and sub rest turns are then changed by the same num.
            for (int i = 0; i < StageManager.SubSkill.Length; i++)
            {
                if (StageManager.SubSkill[i].recastTurn <= num)
                {
                    StageManager.SubSkill[i].recastTurn = 1;
                }
                else
                {
                    StageManager.SubSkill[i].recastTurn -= num;
                }
            }
            SkillBoost(num);
        }

        protected void SubSkillRecastShoten(int num)
        {
            // The loop starts at 1, so entry 0 keeps its recast, and only the sub rest turns
            // change afterwards.
            for (int i = 1; i < StageManager.SubSkill.Length; i++)
            {
                if (StageManager.SubSkill[i].recastTurn <= num)
                {
                    StageManager.SubSkill[i].recastTurn = 1;
                }
                else
                {
                    StageManager.SubSkill[i].recastTurn -= num;
                }
            }
            SubSkillBoost(num);
        }

        protected void SubSkillRecastShoten(int num, int No)
        {
            // Out-of-range indices do nothing; otherwise the same floor of 1 applies to just that
            // entry before its rest turn changes.
            if (No >= StageManager.SubSkill.Length)
            {
                return;
            }

            if (StageManager.SubSkill[No].recastTurn <= num)
            {
                StageManager.SubSkill[No].recastTurn = 1;
            }
            else
            {
                StageManager.SubSkill[No].recastTurn -= num;
            }
            SubSkillBoost(num, No);
        }

    }
}
