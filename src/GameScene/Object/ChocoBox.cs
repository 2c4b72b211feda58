/*
 * A box that opens once. At init, an Acquisition of 0 is replaced by a random 1, 2 or 3. The first
 * match, power or gimmick hit marks the box dead, plays effects and fires CloudAppear. The
 * AnimCallBack animation event then starts NoChoco, which shows the open sprite and plays the
 * sound for Acquisition. After that the box is either destroyed (Acquisition 1) or replaced
 * through DeleteCloud. SkillDelete replaces the box at once, with no animation.
 */
using DG.Tweening;
using GameScene.Manager;
using System.Collections;
using UnityEngine;

namespace GameScene.Object
{
	public class ChocoBox : Gimmick
	{
		public ChocoBox()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(7);
			if (this.Acquisition == 0)
			{
				// Range(0, 100) gives 0 to 99. Values 0 to 49 give 1 (50%), 50 to 79 give 2 (30%)
				// and 80 to 99 give 3 (20%).
				int num = Random.Range(0, 100);
				if (num < 50)
				{
					this.Acquisition = 1;
				}
				else if (num < 80)
				{
					this.Acquisition = 2;
				}
				else
				{
					this.Acquisition = 3;
				}
			}
		}

		public override void SkillDelete()
		{
			this.Hp = 0;
			this.DeleteCloud();
		}

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			this.getDamage();
		}

		public override void Damage(int matchX, int matchY)
		{
			this.getDamage();
		}

		public override void GimmickDamage(Piece gim = null)
		{
			this.getDamage();
		}

		public void getDamage()
		{
			if (this.dead)
			{
				return;
			}
			this.dead = true;
			this.Hp--;
			PieceManager.action.InstantiateParticle(this.Position, 222, -5f, null);
			this.PlaySound(0, 0);
			this.Animator.SetTrigger("CloudAppear");
		}

		private IEnumerator NoChoco()
		{
			// With only one sprite the closed sprite simply stays visible.
			if (this.mySprites.Length > 1)
			{
				this.Render.sprite = this.mySprites[1];
			}
			yield return new WaitForSeconds(0.4f);
			this.PlaySound(1, this.Acquisition);
			// Acquisition 1 removes the box after a further 0.4 seconds. A value of 2 or more
			// replaces the box instead.
			if (this.Acquisition >= 2)
			{
				this.DeleteCloud();
			}
			else
			{
				yield return new WaitForSeconds(0.4f);
				this.Container.ScaleAndDestroy(false, false, 0.3f);
			}
			yield break;
		}

		public override void AnimCallBack()
		{
			this.Container.runCortian(new Piece.FuncTest(this.NoChoco));
		}

		private void DeleteCloud()
		{
			// Any value other than 2 uses 325. That includes 1 when DeleteCloud is reached from
			// SkillDelete.
			if (this.Acquisition == 2)
			{
				this.Container.ChooseClass(this.Position, PieceDataManager.GetPieceData(324), false, false);
			}
			else
			{
				this.Container.ChooseClass(this.Position, PieceDataManager.GetPieceData(325), false, false);
			}
		}
	}
}
