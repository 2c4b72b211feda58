/*
 * Plays a hit particle over the x entries of xs and lifts each piece as its animation ends. It
 * then sets MoveCount to the negative of the requested value and passes that same value to the
 * donut_generate sub-skill. Action stores the value in l before animating because AfterAnimation
 * and FinishSkill read it later.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;
using DG.Tweening;

namespace GameScene.Skill
{
    public class TurnDecreaseAndDonutSummon : SubSkill
    {
        protected int x;//消去対象要素番号列の長さ
        protected int l;//消去する目標手数
        protected int[] xs = new int[Grid.width * Grid.height];//消去対象駒要素番号列

        public override void Action(int num)
        {
            l = num;
            Act(num);
        }

        void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }

        public override void AfterAnimation()
        {

            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();

            // Receives -l; for example, Action(3) sets MoveCount to -3.
            GameManager.action.MoveCount=-l;
            FinishSkill();
        }


        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            // Game state is not set back here; control passes to donut_generate.
            CallAnotherSubSkill("donut_generate", l);

        }
    }
}
