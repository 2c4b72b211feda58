/*
 * Base for fixed-shape deletions: a subclass supplies a grid-sized table of wave numbers through
 * Delete and the wave count through ParticlePopTime. Action groups matching cells into one array
 * per wave, and Act plays particles wave by wave. AfterEachAnimation raises a finished wave's
 * pieces above the mask, and AfterAnimation destroys every collected piece, drops the rest and
 * finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
	public abstract class FixedDelete : SubSkill
	{
		/// <summary>
		/// xs[j] lists the cell indices deleted in wave j.
		/// </summary>
		protected int[][] xs;

		protected abstract int ParticlePopTime {
			get;
		}

		protected abstract int[] Delete();

		protected FixedDelete ()
		{
		}

		override public void Action (int num)
		{
			int[] delete = new int[Grid.width * Grid.height];
			delete = Delete ();
			xs = new int[ParticlePopTime][];
			// A cell joins wave j only when its table value equals j, it holds a piece, and that
			// piece's state passes checktype. Values outside 0 to ParticlePopTime - 1 are never
			// collected, which is how subclasses leave cells alone. For example, if cells 10 and
			// 12 have the value 1 and both hold normal pieces, xs[1] becomes {10, 12}.
			for (int j = 0; j < ParticlePopTime; j++) {
				List<int> list = new List<int> ();
				for (int i = 0; i < Grid.width*Grid.height; i++) {
					if (delete [i] == j && PieceManager.PieceMap [i] != null && checktype (PieceManager.PieceMap [i].State)) {
						list.Add (i);
					}
				}
				xs [j] = list.ToArray ();
			}
			Act ();
		}

		virtual public void Act()
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (xs, ParticlePopTime, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterAnimation ()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceDown ();
			for (int j = 0; j < ParticlePopTime; j++) {
				for (int i = 0; i < xs [j].Length; i++) {
					DestroyPiece (xs [j] [i]);
				}
			}
			PieceManager.action.DropPiece (0.38f);
			FinishSkill ();
		}


		public override void AfterEachAnimation (int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceUp (xs [i], xs [i].Length);
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().AllParticleDelete ();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}

		/// <summary>
		/// Returns true when num is absent from the first i entries of array.
		/// </summary>
		protected bool check(int[] array, int num, int i)
		{
			for(int j=0; j<i; j++){
				if(num == array[j]){
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Only normal, arrow, bomb, rainbow, eviPiece and dyna pieces are deleted; any other state
		/// is skipped even when its wave value matches.
		/// </summary>
		protected bool checktype(PieceManager.PieceState state){
			if (state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece || state == PieceManager.PieceState.dyna) {
				return true;
			} else {
				return false;
			}
		}
	}
}
