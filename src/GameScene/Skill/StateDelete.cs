/*
 * Deletes random pieces that are in one configured state. The base Action picks cells through
 * Chosen. Act plays powerful or normal hit particles on them, and each AfterEachAnimation raises
 * one piece. AfterAnimation lowers them, calls SkillDelete on each pick still in the state, drops
 * pieces and ends the skill.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class StateDelete : RandomSubSkill
    {
        public PieceManager.PieceState state;
        /// <summary>
        /// Chooses only which particle plays; the deletion is the same either way.
        /// </summary>
        public bool powerfulHit;


        public override bool Chosen(int i)
        {
            return ((PieceManager.PieceMap[i] != null) && PieceManager.PieceMap[i].State == state);
        }

        public override void Act(int i)
        {
            if (powerfulHit)
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.powerfulhit);
            }
            else
            {
                SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
            }
        }

        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int i = 0; i < x; i++)
            {
                // The state is checked again, so a pick whose state changed since selection is not
                // deleted.
                if (PieceManager.PieceMap[xs[i]].State == state)
                {
                    PieceManager.PieceMap[xs[i]].SkillDelete();
                }
            }
            // Dropping happens after every deletion, so gaps fill in one pass.
            PieceManager.action.DropPiece(0.38f);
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
