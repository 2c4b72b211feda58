/*
 * Acts on the beam pieces picked at random (beamDrop or movingBeam). From each one, Act scans up,
 * down, left and right along the board index and marks deletable pieces in DeadPiece. A scan stops
 * at the next beam piece. After the particles finish, AfterAnimation lowers the raised pieces,
 * destroys every marked cell, clears its mark and returns the game to Playing.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class BeamYakuzaCrossDelete : RandomSubSkill
	{
		/// <summary>
		/// One flag per board cell, set during Act and consumed in AfterAnimation; several beams
		/// can mark the same cell.
		/// </summary>
		private bool[] DeadPiece = new bool[Grid.height * Grid.width];

		public override bool Chosen(int i)
		{
			return IsTargetPiece(i);
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
			for (int j = 0; j < x; j++)
			{
				Debug.Log("pos" + xs[j]);
				// Steps the index down by 9 each time (a beam at 40 visits 31, 22, 13, 4) and
				// stops at another beam piece. A cell that is not deletable is written false, not
				// left untouched.
				for (int t = xs[j] - 9; t >= 0; t -= 9)
				{
					if (IsTargetPiece(t))
					{
						break;
					}
					DeadPiece[t] = IsDeletePiece(t);
				}
				for (int k = xs[j] + 9; k < Grid.height * Grid.width; k += 9)
				{
					if (IsTargetPiece(k))
					{
						break;
					}
					DeadPiece[k] = IsDeletePiece(k);
				}
				// num is the beam's index rounded down to a multiple of Grid.height, and num2 is
				// num + 9. The left and right scans stay inside [num, num2).
				int num = xs[j] / Grid.height * Grid.height;
				int num2 = num + 9;
				for (int l = xs[j] - 1; l >= num; l--)
				{
					if (IsTargetPiece(l))
					{
						break;
					}
					DeadPiece[l] = IsDeletePiece(l);
				}
				for (int m = xs[j] + 1; m < num2; m++)
				{
					if (IsTargetPiece(m))
					{
						break;
					}
					DeadPiece[m] = IsDeletePiece(m);
				}
			}
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			// Each flag is reset as it is used, so the array is empty again when this instance
			// next runs.
			for (int i = 0; i < Grid.height * Grid.width; i++)
			{
				if (DeadPiece[i])
				{
					DeadPiece[i] = false;
					DestroyPiece(i);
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

		public override int GetNumber(int n)
		{
			// Asks for as many pieces as the board has cells.
			return Grid.width * Grid.height;
		}

		private bool IsTargetPiece(int pos)
		{
			Piece piece = PieceManager.PieceMap[pos];
			return piece != null && (piece.state == PieceManager.PieceState.beamDrop || piece.state == PieceManager.PieceState.movingBeam);
		}

		private bool IsDeletePiece(int pos)
		{
			Piece piece = PieceManager.PieceMap[pos];
			// The set of states a beam can destroy; dyna is included here but not in BoneDelete's
			// set.
			return piece != null && (piece.State == PieceManager.PieceState.normal || piece.State == PieceManager.PieceState.arrowHorizontal || piece.State == PieceManager.PieceState.arrowVertical || piece.State == PieceManager.PieceState.bomb || piece.State == PieceManager.PieceState.rainbow || piece.State == PieceManager.PieceState.eviPiece || piece.State == PieceManager.PieceState.dyna);
		}
	}
}
