/*
 * Clears milk pieces and turns milk bottles into the piece with data id 158, then chains into
 * "fix_delete" for the whole board. Chosen accepts either state, the animation lifts and lowers
 * the gimmicks, and AfterAnimation applies the effect that matches each cell's current state.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class MilkDeleteAndFixDeleteSharp : RandomSubSkill
    {

        public override bool Chosen(int i)
        {
            // Because && binds tighter than ||, this reads as (occupied and milk) or (occupied and
            // milk_bottle).
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == PieceManager.PieceState.milk||
                   PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.milk_bottle;
        }
        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x,this, ParticleManager.SkillParticle.hit);
        }
        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs,x);
            for (int j = 0; j < x; j++)
            {
                var p=PieceManager.PieceMap[xs[j]];
                // Each cell is checked again here, and a cell that has been emptied is skipped.
                if (p&&p.state==PieceManager.PieceState.milk)
                {
                    PieceManager.PieceMap[xs[j]].SkillDelete();
                }
                if (p && p.State == PieceManager.PieceState.milk_bottle)
                {
                    p.ChooseClass(p.Position,PieceDataManager.GetPieceData(158),false,false);
                }
            }
            FinishSkill();
        }
        public override void FinishSkill()
        {
            // The chained skill gets Grid.width * Grid.height as its count, so it covers the full
            // board; particles are cleared after this call.
            CallAnotherSubSkill("fix_delete", Grid.width*Grid.height);
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
        }
    }
}
