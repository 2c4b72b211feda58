/*
 * Base for skills that delete a pattern around each chosen cell in timed stages. AfterChoose fills
 * DeletePiece with ParticleTime, a value no stage uses. It then lets each subclass's Delete write
 * stage numbers for every chosen cell, and groups the cells holding deletable pieces into xs by
 * stage. Act starts the particles for those stages and AfterEachAnimation raises one stage's
 * pieces. AfterAnimation destroys every staged piece, drops the board and finishes the skill.
 */
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public abstract class DesignationDeleteShape : SubSkillNeedInput
	{
		public abstract void Delete(int i, int j);

		public abstract int SetParticleTime(int i);

		public override bool Chosen(int num, int i, int[] chosen)
		{
			return PieceManager.PieceMap[num] != null && this.checktype(PieceManager.PieceMap[num].State);
		}

		public override void AfterChoose(int[] chosen, int num)
		{
			this.DeletePiece = new int[Grid.width * Grid.height];
			this.ParticleTime = this.SetParticleTime(num);
			// Cells left at ParticleTime fall outside every stage and survive.
			for (int i = 0; i < Grid.width * Grid.height; i++)
			{
				this.DeletePiece[i] = this.ParticleTime;
			}
			for (int j = 0; j < num; j++)
			{
				this.Delete(chosen[j], j);
			}
			this.xs = new int[this.ParticleTime][];
			for (int k = 0; k < this.ParticleTime; k++)
			{
				List<int> list = new List<int>();
				for (int l = 0; l < Grid.width * Grid.height; l++)
				{
					// Empty cells and pieces of other states are left out, even when the pattern
					// covers them.
					if (this.DeletePiece[l] == k && PieceManager.PieceMap[l] != null && this.checktype(PieceManager.PieceMap[l].State))
					{
						list.Add(l);
					}
				}
				this.xs[k] = list.ToArray();
			}
			this.Act();
		}

		public virtual void Act()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(this.xs, this.ParticleTime, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(this.xs[i], this.xs[i].Length);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for (int i = 0; i < this.ParticleTime; i++)
			{
				for (int j = 0; j < this.xs[i].Length; j++)
				{
					base.DestroyPiece(this.xs[i][j]);
				}
			}
			PieceManager.action.DropPiece(0.38f);
			this.FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}

		/// <summary>
		/// The six piece states that every delete-shape skill may target.
		/// </summary>
		protected bool checktype(PieceManager.PieceState state)
		{
			return state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece;
		}

		protected int[][] xs;

		/// <summary>
		/// Stage number per board cell; valid stages run from 0 to ParticleTime - 1.
		/// </summary>
		protected int[] DeletePiece;

		private int ParticleTime;
	}
}
