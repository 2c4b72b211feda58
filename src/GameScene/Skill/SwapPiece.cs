/*
 * Lets the player pick two pieces and swaps their state, type and powerType. A piece qualifies
 * when occupied and in the normal, arrow, bomb, rainbow, eviPiece or dyna state. MaxGettable gives
 * 0 when fewer than two qualify, so the base Action ends the skill. GetNumber always asks for 2.
 * AfterChoose plays particles on the pair. AfterAnimation swaps them, runs RuleCheck on both and
 * finishes.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
    public class SwapPiece : SubSkillNeedInput
    {
        int[] xs;
        public override bool Chosen(int num, int i, int[] chosen)
        {
            if (PieceManager.PieceMap[num] == null)
            {
                return false;
            }
            PieceManager.PieceState s = PieceManager.PieceMap[num].State;
            if (s == PieceManager.PieceState.normal || s == PieceManager.PieceState.arrowHorizontal || s == PieceManager.PieceState.arrowVertical || s == PieceManager.PieceState.bomb || s == PieceManager.PieceState.rainbow || s == PieceManager.PieceState.eviPiece || s == PieceManager.PieceState.dyna)
            {
                return true;
            }
            return false;
        }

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
                if (s == PieceManager.PieceState.normal || s == PieceManager.PieceState.arrowHorizontal || s == PieceManager.PieceState.arrowVertical || s == PieceManager.PieceState.bomb || s == PieceManager.PieceState.rainbow || s == PieceManager.PieceState.eviPiece || s == PieceManager.PieceState.dyna)
                {
                    count++;
                }
            }
            // A lone eligible piece cannot be swapped, so the count becomes 0 and Action finishes
            // without input.
            if (count < 2)
            {
                count = 0;
            }
            return count;
        }

        public override int GetNumber(int num) 
        {
            // Always 2 whatever the effect value; an effect value of 0 still ends the skill in
            // Action.
            return 2;
        }

        public override void AfterChoose(int[] chosen, int num)
        {
            xs = chosen;
            // Particles play on exactly the first two entries.
            SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(chosen, 2, this, ParticleManager.SkillParticle.hit);
        }
        public override void AfterAnimation()
        {
            SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
            // The first piece's state, type and powerType are saved before it is overwritten.
            PieceManager.PieceState s1 = PieceManager.PieceMap[xs[0]].State;
            PieceManager.PieceType t1 = PieceManager.PieceMap[xs[0]].Type;
			PieceManager.PowerType p1 = PieceManager.PieceMap[xs[0]].powerType;
            // ChangeState takes only a state and a type, so powerType is copied on a separate
            // line.
            PieceManager.PieceMap[xs[0]].ChangeState(PieceManager.PieceMap[xs[1]].State,PieceManager.PieceMap[xs[1]].Type);
			PieceManager.PieceMap[xs[0]].powerType = PieceManager.PieceMap[xs[1]].powerType;
			PieceManager.PieceMap[xs[1]].ChangeState(s1,t1);
			PieceManager.PieceMap[xs[1]].powerType =p1;
			// Rules are checked only after both pieces have their new values.
			for (int i = 0;i < 2;i++){
				if (PieceManager.PieceMap[xs[i]] != null){
					PieceManager.PieceMap[xs[i]].RuleCheck();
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
