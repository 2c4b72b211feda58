/*
 * Removes the donut-state pieces held in xs. Act raises each one above the screen mask and makes
 * it jump, AfterAnimation deletes them all and drops the remaining pieces, and FinishSkill returns
 * the game to Playing and hides the mask.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
	public class DonutDelete: RandomSubSkill
	{
		public DonutDelete()
		{
		}

		public override bool Chosen (int i)
		{
			return PieceManager.PieceMap [i] != null && PieceManager.PieceMap [i].State == PieceManager.PieceState.dount;
		}

		/// <summary>
		/// Needs x of at least one, since the last pick is read at xs[x - 1]. Only that last jump
		/// gets true as its second argument; every other jump gets false.
		/// </summary>
		public override void Act(int i)
		{
			for (int j = 0; j < x - 1; j++) {
				SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[j]);
				PieceManager.PieceMap [xs [j]].gameObject.AddComponent<JumpAnimation> ();
				PieceManager.PieceMap [xs [j]].gameObject.GetComponent<JumpAnimation> ().Jump(0, false, this);
			}
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[x - 1]);
			PieceManager.PieceMap [xs [x - 1]].gameObject.AddComponent<JumpAnimation> ();
			PieceManager.PieceMap [xs [x - 1]].gameObject.GetComponent<JumpAnimation> ().Jump(0, true, this);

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
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}
	}
}
