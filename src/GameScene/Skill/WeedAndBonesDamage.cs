/*
 * Reduces the durability of weed and bones gimmicks picked at random, then triggers the
 * jack_attack sub-skill after a short delay. Chosen picks cells in either state. Gimmicks are
 * raised one by one as their animations end and lowered together, and every selected cell not in
 * state jack receives SkillDamage. FinishSkill starts the JackDamage coroutine and clears
 * particles. The coroutine waits 0.4 seconds and then calls jack_attack with the full cell count.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

namespace GameScene.Skill
{
    public class WeedAndBonesDamage : RandomSubSkill
    {
        //いばらと骨の耐久力を減らす
        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].state==PieceManager.PieceState.weed || PieceManager.PieceMap[i].state== PieceManager.PieceState.bones);
        }

        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
        }

        public override void AfterAnimation()
        {

            // Lowers all selected gimmicks together, using the same xs and x that were raised one
            // by one.
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);

            for (int i = 0; i < x; i++)
            {
                //番号内のピースのステージギミックの耐久力を減らす
                if(PieceManager.PieceMap[xs[i]].state!=PieceManager.PieceState.jack)//ジャックは別の処理で
                {
                    PieceManager.PieceMap[xs[i]].SkillDamage();
                }
                
            }
            FinishSkill();
        }


        public override void FinishSkill()
        {
            // The coroutine runs on this component, so the wait finishes only while the component
            // stays active.
            StartCoroutine(JackDamage());
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
        }

       IEnumerator JackDamage()
        {
            //ジャックが生きていたら攻撃させる：ステージギミックの破壊で攻撃を受けないようにする
            yield return new WaitForSeconds(0.4f);

            // Passes the total number of board cells, Grid.width * Grid.height.
            CallAnotherSubSkill("jack_attack", Grid.width * Grid.height);
        }
    }
}
