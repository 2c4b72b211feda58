/*
 * Damages the pieces in State with a normal or strong particle. It differs from the single-target
 * damage skill in two ways: GetNumber asks for the full board size, and no piece gets a follow-up
 * RuleCheck. The gimmicks are lifted one by one and lowered together. Each one still on the board
 * then takes SkillDamage, and the game returns to Playing.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class MoveGimmickDamageAll : RandomSubSkill
    {

        /// <summary>
        /// The state a cell must have to be hit.
        /// </summary>
        public PieceManager.PieceState State;

        public bool powerfulHit = false;
        public override bool Chosen(int i)
        {
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].state == State;
        }
        public override void Act(int i)
        {
            if (powerfulHit)
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x,this, ParticleManager.SkillParticle.powerfulhit);
            }
            else
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x,this, ParticleManager.SkillParticle.hit);
            }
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
                // A cell emptied during the animation is skipped.
                if (p)
                {
                    p.SkillDamage();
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

        /// <summary>
        /// Returns width times height regardless of n; on a 7 by 9 board that is 63.
        /// </summary>
        public override int GetNumber(int n)
        {
            return Grid.height * Grid.width;
        }
    }
}
