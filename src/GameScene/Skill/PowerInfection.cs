/*
 * Upgrades normal pieces that touch a special piece. A candidate must be a normal piece with an
 * arrow, bomb or rainbow piece directly beside it. After hit particles play and each piece is
 * lifted, every chosen piece gets a random special state that keeps its type. The game then
 * returns to Playing.
 */
using GameScene.Manager;
using GameScene.Object;


namespace GameScene.Skill
{
	using UnityEngine;

	public class PowerInfection : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			return PieceCheck(i);
		}

		public override void Act(int i)
		{
		    SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation(int i)
		{
		    SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}
		public override void AfterAnimation()
		{
		    SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown(xs, x);
			for (int i = 0; i < x; i++)
			{
				// Random.Range on ints excludes 10, so 0-2, 3-5 and 6-8 each give a 30% chance for
				// the horizontal arrow, the vertical arrow and the bomb, and 9 gives a 10% chance
				// for the rainbow.
				int rand = Random.Range(0, 10);
				if (rand < 3)
				{
					rand = 0;
				}
				else if (rand < 6)
				{
					rand = 1;
				}
				else if (rand < 9)
				{
					rand = 2;
				}
				else if (rand < 10)
				{
					rand = 3;
				}

				Piece tmppiece = PieceManager.PieceMap[xs[i]];
				switch (rand)
				{
					case 0:
						tmppiece.ChangeState(PieceManager.PieceState.arrowHorizontal, tmppiece.Type, 1);
						break;
					case 1:
						tmppiece.ChangeState(PieceManager.PieceState.arrowVertical, tmppiece.Type, 1);
						break;
					case 2:
						tmppiece.ChangeState(PieceManager.PieceState.bomb, tmppiece.Type, 1);
						break;
					case 3:
						tmppiece.ChangeState(PieceManager.PieceState.rainbow, tmppiece.Type, 1);
						break;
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

		private bool PieceCheck(int pos)
		{
			Piece tmpPiece = PieceManager.PieceMap[pos];

			if (tmpPiece == null)
			{
				return false;
			}

			if (tmpPiece.State != PieceManager.PieceState.normal)
			{
				return false;
			}

			// Steps of 9 only get the bounds check in DiffPieceCheck, while steps of 1 also check
			// y so they never wrap past either end of a Grid.height run.
			if (DiffPieceCheck(pos + 9))
			{
				return true;
			}
			if (DiffPieceCheck(pos - 9))
			{
				return true;
			}

			int y = (pos % Grid.height);
			if (y + 1 < Grid.height)
			{
				if (DiffPieceCheck(pos + 1))
				{
					return true;
				}
			}
			if (y > 0)
			{
				if (DiffPieceCheck(pos - 1))
				{
					return true;
				}
			}

			return false;
		}

		private bool DiffPieceCheck(int pos)
		{
			// Rejects indices outside the Grid.width * Grid.height map, such as pos - 9 from a
			// cell below 9.
			if (pos >= Grid.height * Grid.width || pos < 0)
				return false;

			Piece tmpPiece = PieceManager.PieceMap[pos];

			if (tmpPiece == null)
			{
				return false;
			}

			return tmpPiece.State == PieceManager.PieceState.arrowVertical ||
					tmpPiece.State == PieceManager.PieceState.arrowHorizontal ||
					tmpPiece.State == PieceManager.PieceState.bomb ||
					tmpPiece.State == PieceManager.PieceState.rainbow;
		}
	}
}
