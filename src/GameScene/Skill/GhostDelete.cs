/*
 * Deletes the ghost-state pieces held in xs. Act makes each one jump above the mask, and
 * AfterAnimation deletes them and drops pieces. FinishSkill clears particles and hands the number
 * saved by GetNumber to the sub-skill named present, instead of returning to Playing itself.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
	public class GhostDelete: RandomSubSkill
	{
		/// <summary>
		/// Holds the n passed to GetNumber for the later handoff. The loop variable j in Act is a
		/// local that shadows it and leaves it unchanged.
		/// </summary>
		private int j;
		public GhostDelete(){
		}

		public override bool Chosen(int i){
			return PieceManager.PieceMap [i] != null && PieceManager.PieceMap [i].State == PieceManager.PieceState.ghost;
		}

		public override void Act(int i){
			for (int j = 0; j < x-1; j++) {
				SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceUp (xs [j]);
				PieceManager.PieceMap [xs [j]].gameObject.AddComponent<JumpAnimation> ();
				PieceManager.PieceMap [xs [j]].gameObject.GetComponent<JumpAnimation> ().Jump (0, false, this);
			}
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceUp (xs [x - 1]);
			// As in the loop, x must be at least one; only this last jump is passed true.
			PieceManager.PieceMap [xs [x - 1]].gameObject.AddComponent<JumpAnimation> ();
			PieceManager.PieceMap [xs [x - 1]].gameObject.GetComponent<JumpAnimation> ().Jump (0, true, this);

		}

		/// <summary>
		/// Returns 1 whatever n is, keeping n for FinishSkill.
		/// </summary>
		public override int GetNumber (int n)
		{
			this.j = n;
			return 1;
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for(int i=0; i<x; i++)
			{
				PieceManager.PieceMap[xs[i]].SkillDelete ();
			}
			PieceManager.action.DropPiece(0.38f);
			FinishSkill ();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().AllParticleDelete ();
			CallAnotherSubSkill("present", j);
		}
	}
}
