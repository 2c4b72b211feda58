/*
 * A chimney gimmick that marks its container as a boss when it is initialised. Each match, power
 * or gimmick hit lowers Hp and sets isDamage. Only the first hit since the last end of turn plays
 * the shake animation, particle, sprite step and sound. At UnlimitedEndOfTurn a damaged chimney
 * turns the ready neighbouring pieces of the listed states into piece data 74. It then clears the
 * flag and steps the sprite back. Hp reaching zero only sets dead, so destruction waits until
 * after that conversion. SkillDelete destroys the chimney at once with no conversion. The count
 * field is the sprite index shared by both animation callbacks.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class Chimney : Gimmick
	{
		/// <summary>
		/// The index into mySprites. AnimCallBack2 clamps it to 0..2, so mySprites needs at least
		/// three entries.
		/// </summary>
		private int count;

		public string[] audioClipFiles = new string[]
		{
			"chimney_on_puzzlese"
		};

		public Chimney()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.Container.isBoss = true;
			this.Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(6);
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.damageProcess();
		}

		public override void Damage(int matchX, int matchY)
		{
			this.damageProcess();
		}

		public override void SkillDelete()
		{
			PieceManager.action.InstantiateParticle(this.Position, this.Pa[1], -5f, null);
			this.Container.ScaleAndDestroy(false, false, 0.3f);
		}

		public override void GimmickDamage(Piece gim = null)
		{
			this.damageProcess();
		}

		private void MakeCloud()
		{
			Vector3 lastPos = this.LastPos;
			int num = (int)lastPos.x;
			int num2 = (int)this.LastPos.y;
			for (int i = -1; i < 2; i++)
			{
				for (int j = -1; j < 2; j++)
				{
					if (i * j >= 2 || i * j <= -2)
					{
						continue;
					}
					if (i == 0 && j == 0)
					{
						continue;
					}
					// The bounds check keeps neighbours on the board, so a chimney in column 0
					// only looks at offsets 0 and +1 horizontally.
					if (num + i >= 0 && num + i < (int)Grid.Width && num2 + j >= 0 && num2 + j < (int)Grid.Height)
					{
						Piece piece = PieceManager.PieceMap[(num + i) * (int)Grid.Width + (num2 + j)];
						if (piece != null)
						{
							// Only settled pieces of the three listed states are replaced. Moving
							// pieces and other states are left as they are.
							if (piece.situation == PieceManager.PieceSituation.Ready)
							{
								if (piece.State == PieceManager.PieceState.normal || piece.State == PieceManager.PieceState.dynaPiece || piece.State == PieceManager.PieceState.eviPiece)
								{
									piece.ChooseClass(new Vector2((float)(num + i), (float)(num2 + j)), PieceDataManager.GetPieceData(74), true, true);
								}
							}
						}
					}
				}
			}
			// dead was set by damageProcess when Hp reached zero. Checking it here lets the
			// neighbour conversion run before the chimney is destroyed.
			if (this.dead)
			{
				PieceManager.action.InstantiateParticle(this.Position, this.Pa[1], -5f, null);
				this.Container.ScaleAndDestroy(false, false, 0.3f);
			}
		}

		public override void AnimCallBack()
		{
			this.Render.sprite = this.mySprites[this.count];
		}

		public override void AnimCallBack2()
		{
			// Damage steps the sprite up and recovery steps it down. Examples: count 0 while
			// damaged becomes 1, fires the shade trigger and shows sprite 1. Count 2 while damaged
			// becomes 3, fires no trigger and clamps back to 2. Count 0 while undamaged becomes -1
			// and clamps to 0.
			if (this.isDamage)
			{
				this.count++;
			}
			else
			{
				this.count--;
			}
			// The test runs before clamping, so the trigger fires only when the step stayed within
			// range.
			if (this.count != -1 && this.count != 3)
			{
				this.Animator.SetTrigger("ChimneyShadeTrigger");
			}
			if (this.count < 0)
			{
				this.count = 0;
			}
			if (this.count > 2)
			{
				this.count = 2;
			}
			this.Render.sprite = this.mySprites[this.count];
		}

		public override void BeginOfTurn()
		{
		}

		public override void UnlimitedEndOfTurn()
		{
			if (this.isDamage)
			{
				// MakeCloud must run while isDamage is still true. Clearing the flag first makes
				// AnimCallBack2 step the sprite down rather than up.
				this.MakeCloud();
				this.isDamage = false;
				this.AnimCallBack2();
			}
		}

		private void damageProcess()
		{
			this.Hp--;
			// Later hits in the same turn still lower Hp, but they skip the effects.
			if (!this.isDamage)
			{
				this.Animator.SetBool("ChimneyShakeTrigger", true);
				PieceManager.action.InstantiateParticle(this.Position, this.Pa[0], -5f, null);
				this.AnimCallBack2();
				this.PlaySound(0, 0);
			}
			this.isDamage = true;
			if (this.Hp <= 0)
			{
				this.dead = true;
			}
		}
	}
}
