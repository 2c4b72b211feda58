/*
 * Destroys a set of cells supplied through AfterChoose. Chosen checks each candidate, and
 * MaxGettable reports how many cells on the board qualify. AfterChoose keeps the cells and their
 * count and starts a hit particle for each cell, and AfterEachAnimation lifts each cell above the
 * mask. AfterAnimation destroys them all, calls DropPiece and ends the skill in the Playing state.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class DeleteAsDrawn : SubSkillNeedInput
	{
		private int[] xs;

		private int n;

		/// <summary>
		/// Only num is checked; the position i and the cells already in chosen do not affect
		/// eligibility.
		/// </summary>
		public override bool Chosen(int num, int i, int[] chosen)
		{
			if (PieceManager.PieceMap[num] == null)
			{
				return false;
			}
			PieceManager.PieceState state = PieceManager.PieceMap[num].State;
			if (state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal
				|| state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb
				|| state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece)
			{
				return true;
			}
			return false;
		}

		public override int MaxGettable()
		{
			int num = 0;
			// Uses the same six states as Chosen, so the count matches the cells that could be
			// accepted; the two lists must be changed together.
			for (int i = 0; i < Grid.width * Grid.height; i++)
			{
				if (PieceManager.PieceMap[i] == null)
				{
					continue;
				}
				PieceManager.PieceState state = PieceManager.PieceMap[i].State;
				if (state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal
					|| state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb
					|| state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece)
				{
					num++;
				}
			}
			return num;
		}

		public override void AfterChoose(int[] chosen, int num)
		{
			// Keeps a reference to the caller's array, not a copy. n limits how many of its
			// entries are read later.
			xs = chosen;
			n = num;
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, num, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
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
	}
}
