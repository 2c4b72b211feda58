/*
 * Deletes pieces the player picks by hand, in a number scaled by how many pieces of one attribute
 * are on the board. Chosen and MaxGettable apply the same six-state test, so the maximum equals
 * the number of pickable cells. GetNumber sets how many picks are allowed. AfterChoose keeps the
 * picks and plays every hit particle as one batch. The ParticleManager then calls AfterAnimation,
 * which destroys the picks, drops the board and returns to play.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class AttributeDesignationDelete :SubSkillNeedInput
	{
        public StageManager.Aff attribute;
        private int[] xs;
        private int n;
		public AttributeDesignationDelete()
		{
		}


        #region SubSkillStep
        public override bool Chosen(int num, int i, int[] chosen)
        {
            // An empty cell is rejected; only the cell's state is tested, not its attribute.
            if (PieceManager.PieceMap[num] == null)
            {
                return false;
            }
                PieceManager.PieceState state = PieceManager.PieceMap[num].State;
                if (state == PieceManager.PieceState.normal
                    || state == PieceManager.PieceState.arrowHorizontal
                    || state == PieceManager.PieceState.arrowVertical
                    || state == PieceManager.PieceState.bomb
                    || state == PieceManager.PieceState.rainbow
                    || state == PieceManager.PieceState.eviPiece)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public override int MaxGettable()
        {
            int n = 0;
            for (int i = 0; i < width * height; i++)
            {
                if (PieceManager.PieceMap[i] == null)
                    continue;
                PieceManager.PieceState state = PieceManager.PieceMap[i].State;
                if (state == PieceManager.PieceState.normal
                    || state == PieceManager.PieceState.arrowHorizontal
                    || state == PieceManager.PieceState.arrowVertical
                    || state == PieceManager.PieceState.bomb
                    || state == PieceManager.PieceState.rainbow
                    || state == PieceManager.PieceState.eviPiece)
                {
                    n++;
                }
            }
            return n;
        }
        public override int GetNumber(int i)
        {
            // With i = 2 and 3 pieces of the attribute the result is 6. With none of the attribute
            // and a nonzero i it is still 1, and i = 0 gives 0.
            if (i != 0 && NumOfAttribute(attribute) == 0)
            {
                return 1;
            }
            else
            {
                return i * (int)NumOfAttribute(attribute);
            }
        }
        public override void AfterChoose(int[] chosen, int num)
        {
            // The caller's array is kept by reference and read again in AfterAnimation.
            xs = chosen;
            n = num;

                SkillAnimationmanager.GetComponent<ParticleManager>().SimultaneousPlayParticle(xs, num, this, ParticleManager.SkillParticle.hit);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            // Layer order is reset across the whole board before any piece is destroyed, and
            // DropPiece runs only after all n destroys.
            for (int i = 0; i < n; i++)
            {
                DestroyPiece(xs[i]);
            }
            PieceManager.action.DropPiece(0.38f);
            FinishSkill();
        }
        public override void FinishSkill()
        {
            SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
            GameManager.SetState(GameState.Playing);
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
        }
        #endregion SubSkillStep
    }
}
