/*
 * Damages boss pieces by an amount that scales with how many pieces of the given type are on the
 * board. Chosen, called once per cell, counts pieces matching type into typeNum as a side effect
 * while selecting only bosses. Act stores the incoming value in num and plays the hit particle.
 * AfterAnimation computes the damage and applies it to each selected boss still present.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class TypeBaseBossAttack : RandomSubSkill
    {
        /// <summary>
        /// Incremented once per matching cell as Chosen is called.
        /// </summary>
        int typeNum = 0;//駒のタイプに応じて変化させる数値
        public PieceManager.PieceType type;//攻撃の数値を変化させる
        int num;

        public override bool Chosen(int i)
        {

            if(PieceManager.PieceMap[i] != null)
            {
                if (PieceManager.PieceMap[i].Type == type)
                {
                    typeNum++;
                }
            }

            // Bosses are selected no matter what their type is; the type check above only feeds
            // the count.
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].isBoss;
        }

        public override void Act(int i)
        {
            num = i;
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }

        public override void AfterAnimation()
        {

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();

            // Damage is typeNum percent of num, rounded up. For example, 12 matching pieces with
            // num 50 give ceil(6.0) = 6, and 3 pieces with num 50 give ceil(1.5) = 2.
            int attack = Mathf.CeilToInt(typeNum*num*0.01f);

            for (int i = 0; i < x; i++)
            {
                Piece boss = PieceManager.PieceMap[xs[i]];

                //番号内のピースのボスのダメージを減少
                if (boss)
                {
                    boss.SkillDamage(attack);
                }

            }
            FinishSkill();
        }


        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();

        }
    }
}
