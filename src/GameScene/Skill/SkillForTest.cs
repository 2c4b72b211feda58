/*
 * Hits random weed or bones pieces and then chains into "jack_attack". The base Action picks cells
 * through Chosen, and Act plays hit particles on them. Each AfterEachAnimation raises one gimmick.
 * AfterAnimation lowers them and applies SkillDamage to each picked piece not in the jack state.
 * FinishSkill waits 0.4 s in a coroutine before calling the next skill.
 */
using UnityEngine;
using System.Collections;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class SkillForTest : RandomSubSkill
    {
        public override bool Chosen(int i)
        {
            return ((PieceManager.PieceMap[i] != null) && (PieceManager.PieceMap[i].state == PieceManager.PieceState.weed  || PieceManager.PieceMap[i].state == PieceManager.PieceState.bones ));
        }

        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs,x,this,ParticleManager.SkillParticle.hit);
            
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs,x);
            for (int i = 0; i < x; i++)
            {
                // The state is checked again at damage time, so a picked piece that has become
                // jack in the meantime is not damaged.
                if (PieceManager.PieceMap[xs[i]].state != PieceManager.PieceState.jack)
                {
                    PieceManager.PieceMap[xs[i]].SkillDamage();
                }
            }
            FinishSkill();
        }
		public override void FinishSkill(){
            // The coroutine is started before particles are deleted and runs on after this method
            // returns.
            StartCoroutine(JackDamage());
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
		}

        IEnumerator JackDamage()
        {
            yield return new WaitForSeconds(0.4f);
            // The effect value passed on is the number of board cells.
            CallAnotherSubSkill("jack_attack", Grid.width * Grid.height);
        }

    }
}
