/*
 * A layered cover. Each hit lowers Hp by one, shows a particle unless noPar is set, and fires
 * CloudAppear. That animation's callback, AnimCallBack, then shows sprite Hp - 1. At Hp 0 or
 * below, DeleteCloud plays a sound and scales the container away over 0.5 seconds. SaveDataFukki
 * reuses the callback to restore the sprite.
 */
using DG.Tweening;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
	public class Cloud : Gimmick
	{
		public Cloud()
		{
		}

		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			this.Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(7);
		}

		public override void SaveDataFukki()
		{
			this.AnimCallBack();
		}

		public override void SkillDelete()
		{
			this.Hp = 0;
			this.DeleteCloud();
		}

		public override void SkillDamage()
		{
			this.getDamage();
		}

		public override void SkillDamage(int num)
		{
			// Subtracting num - 1 here, plus the one inside getDamage, removes num in total. For
			// example, num 2 on Hp 3 leaves 1.
			this.Hp -= num - 1;
			this.getDamage();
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
			this.Hp--;
			if (!this.noPar)
			{
				PieceManager.action.InstantiateParticle(this.Position, this.Pa[0], -5f, null);
			}
			if (this.Hp <= 0)
			{
				this.DeleteCloud();
				return;
			}
			this.Animator.SetTrigger("CloudAppear");
		}

		public override void AnimCallBack()
		{
			// Keeps the index Hp - 1 from going negative once the cover is being removed.
			if (this.Hp <= 0)
			{
				return;
			}
			this.Render.sprite = this.mySprites[this.Hp - 1];
		}

		private void DeleteCloud()
		{
			this.Hp = 0;
			this.PlaySound(0, 0);
			this.Container.ScaleAndDestroy(false, false, 0.5f);
		}
	}
}
