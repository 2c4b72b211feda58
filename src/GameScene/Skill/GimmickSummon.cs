/*
 * Turns chosen normal pieces into the piece type set in SummonType. Chosen filters the board
 * cells, and Act plays a hit particle over the chosen cells held in xs (x of them).
 * AfterEachAnimation lifts each hit piece above the screen mask. AfterAnimation lowers the pieces,
 * converts or spawns each one, and then calls FinishSkill.
 */
using UnityEngine;
using GameScene.Manager;
using Random = UnityEngine.Random;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Skill
{
    public class GimmickSummon : RandomSubSkill {

        /// <summary>
        /// Cast to int, this is the piece data id used both to reclass an existing piece and to
        /// spawn a new one.
        /// </summary>
        public PieceManager.SummonType SummonType;
        public override bool Chosen(int i)
        {
            // Rejects any cell whose index modulo 9 is above 6: index 16 gives 7 and is never
            // chosen, while index 15 gives 6 and can be.
            if (i % 9 > 6) return false;
            return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State == PieceManager.PieceState.normal;
        }
        public override void Act(int i)
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x,this, ParticleManager.SkillParticle.hit);
        }
        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            for (int j = 0; j < x; j++)
            {
                var p = PieceManager.PieceMap[xs[j]];
                // If a piece is still in the cell, it keeps its position and only its class
                // changes; if the cell is empty, a fresh piece is created there instead.
                if (p)p.ChooseClass(p.Position,PieceDataManager.GetPieceData((int)SummonType),false,false);  else
                {
                    // The cell index is split into index / Grid.height and index % Grid.height;
                    // with Grid.height 9, index 20 gives 2 and 2.
                    PieceManager.action.PieceInstantiate(xs[j] / Grid.height, xs[j] % Grid.height, null, (int) SummonType);
                }
            }
            FinishSkill();
        }
        /// <summary>
        /// Clears every skill particle, puts the game back in the Playing state and hides the
        /// screen mask.
        /// </summary>
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
    }
}
