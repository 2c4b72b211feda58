/*
 * Lets the player pick pieces and gives each one a random normal type. A piece qualifies when
 * occupied and in the normal, arrow, bomb, rainbow or eviPiece state. The base Action caps the
 * pick count by MaxGettable. The piece getter then sends the picks to AfterChoose, which stores
 * them and plays particles. AfterAnimation lowers the pieces, resets each to normal with a random
 * type, then runs RuleCheck on each.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class SmallShuffle : SubSkillNeedInput
    {
        int[] xs;
        int n;
        /// <summary>
        /// The rule ignores i and chosen, so it is the same at every step; the getter keeps picks
        /// from repeating.
        /// </summary>
        public override bool Chosen(int num, int i, int[] chosen)
        {
            if (PieceManager.PieceMap[num] == null)
            {
                return false;
            }
            PieceManager.PieceState s = PieceManager.PieceMap[num].State;
            if (s == PieceManager.PieceState.normal || s == PieceManager.PieceState.arrowHorizontal || s == PieceManager.PieceState.arrowVertical || s == PieceManager.PieceState.bomb || s == PieceManager.PieceState.rainbow || s == PieceManager.PieceState.eviPiece)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Applies the same state test as Chosen to count every eligible cell.
        /// </summary>
        public override int MaxGettable()
        {
            int count = 0;
            for (int i = 0; i < Grid.width * Grid.height; i++)
            {
                if (PieceManager.PieceMap[i] == null)
                {
                    continue;
                }
                PieceManager.PieceState s = PieceManager.PieceMap[i].State;
                if (s == PieceManager.PieceState.normal || s == PieceManager.PieceState.arrowHorizontal || s == PieceManager.PieceState.arrowVertical || s == PieceManager.PieceState.bomb || s == PieceManager.PieceState.rainbow || s == PieceManager.PieceState.eviPiece)
                {
                    count++;
                }
            }
            return count;
        }

        public override void AfterChoose(int[] chosen, int num)
        {
            // Keeps the getter's array; only the first n entries are picks.
            xs = chosen;
            n = num;
            SkillAnimationmanager.GetComponent<ParticleManager>().SimultaneousPlayParticle(xs, num, this, ParticleManager.SkillParticle.hit);
        }
        public override void AfterEachAnimation(int i)
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown(xs, n);

            for (int i = 0; i < n; i++)
            {
                // Random.Range with ints excludes the upper bound; for example, PieceLimit 5 gives
                // 0 to 4.
                int num = UnityEngine.Random.Range(0, StageManager.PieceLimit);
                // Power states such as arrows, bomb and rainbow are reset to normal here.
                PieceManager.PieceMap[xs[i]].ChangeState(PieceManager.PieceState.normal,(PieceManager.PieceType)num);
            }
			// Rules are checked only after every picked piece has changed.
			for (int j = 0;j < n;j++){
				if (PieceManager.PieceMap[xs[j]] != null){
					PieceManager.PieceMap[xs[j]].RuleCheck();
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
