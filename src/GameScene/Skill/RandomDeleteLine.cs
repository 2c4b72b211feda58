/*
 * Clears lines of pieces across all columns, with at most one pick per value of i % Grid.height.
 * After the hit animation it destroys them and drops the remaining pieces. Chosen marks each line
 * as it accepts a piece, Act builds one list per line, and AfterAnimation resets both fields for
 * the next use.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill{
	public class RandomDeleteLine : RandomSubSkill {
		private int[][] DeadPiece = new int[Grid.height][];
		private bool[] LineMark = new bool[Grid.height];
		public RandomDeleteLine() : base(){}

		public override bool Chosen(int i){
			// Cells that share i % Grid.height lie on the same line across columns. Once a line is
			// marked, later candidates on it are refused.
			int line = i%Grid.height;
			if(LineMark[line]){
				return false;
			}
			if(PieceCheck(i)){
				LineMark[line] = true;
				return true;
			}
			return false;
		}

		public override void Act(int i){
			for(int j = 0;j < DeadPiece.Length;j ++){
				DeadPiece[j] = new int[Grid.width];
			}
			for(int line = 0;line < Grid.height;line ++){
				List<int> Pieces = new List<int>();
				// Entries from x onward get empty lists, so the particle call still receives
				// Grid.height lists.
				if(line >= x){
					DeadPiece[line] = Pieces.ToArray();
					continue;
				}
				// Stepping by Grid.height from xs[line] visits the matching cell in each later
				// column.
				for(int row = xs[line];row < Grid.width * Grid.height;row += Grid.height){
					if(PieceCheck (row)){
						Pieces.Add(row);
					}
				}
				DeadPiece[line] = Pieces.ToArray();
			}
			SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (DeadPiece, Grid.height,(SubSkill)this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterAnimation(){
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceDown ();
			for(int line = 0;line < DeadPiece.Length;line ++){
				for(int piece = 0;piece < DeadPiece[line].Length;piece ++){
					DestroyPiece(DeadPiece[line][piece]);
				}
			}
			// Fresh arrays clear LineMark; without this, Chosen would refuse lines picked in an
			// earlier use.
			DeadPiece = new int[Grid.height][];
			LineMark = new bool[Grid.height];
			PieceManager.action.DropPiece (0.38f);
			FinishSkill ();
		}

		public override void AfterEachAnimation(int i){
			SkillAnimationmanager.GetComponent<ScreenMaskManager> ().PieceUp (DeadPiece[i],DeadPiece[i].Length);
		}

		/// <summary>
		/// Accepts the same states as checktype in RandomDeleteShape; an empty cell never
		/// qualifies.
		/// </summary>
		private bool PieceCheck(int pos){
			Piece piece = PieceManager.PieceMap[pos];
			if(piece == null){
				return false;
			}
			if(piece.State == PieceManager.PieceState.normal || piece.State == PieceManager.PieceState.arrowHorizontal || piece.State == PieceManager.PieceState.arrowVertical || piece.State == PieceManager.PieceState.bomb || piece.State == PieceManager.PieceState.rainbow || piece.State == PieceManager.PieceState.eviPiece || piece.State == PieceManager.PieceState.dyna){
				return true;
			}
			return false;
		}
	}
}
