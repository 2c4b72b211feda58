/*
 * A cloud-like gimmick whose sprite shows its remaining HP. Each hit costs one HP and plays the
 * CloudAppear animation, whose callback AnimCallBack picks mySprites[Hp - 1]. At zero HP,
 * DeleteCloud damages karaoke_machine pieces and destroys this one.
 */
using System;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
	public class Onpu : Gimmick
	{
		public override void InitProcessInside (Vector2 pos, PieceDataManager.PieceDataStruct data){
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(7);
		}
		
		public override void SaveDataFukki()
		{
			// Reapplies the sprite that matches the stored HP.
			AnimCallBack();
		}

		public override void SkillDelete()
 	    {
			// Skips the dead flag and goes straight to deletion.
			Hp = 0;
			DeleteCloud();
 	    }

		public override void PowerDamage(PieceManager.PieceState powerState)
		{
			getDamage();
		}
		public override void Damage(int matchX, int matchY)
    	{
			getDamage();
		}
		public override void GimmickDamage(Piece gim = null)
 		{
			getDamage();
 		}

		public void getDamage()
		{
			Hp -= 1;

			PieceManager.action.InstantiateParticle(Position, Pa[0]);
			if (Hp <= 0)
			{
				if (dead)
					return;
				
				dead = true;
				DeleteCloud();
			}
			else
			{
				Animator.SetTrigger("CloudAppear");
			}
		}

		public override void AnimCallBack()
		{
			if (Hp <= 0) return;
			// With Hp 2 this shows mySprites[1]; at zero HP the early return avoids index -1.
			Render.sprite = mySprites[Hp - 1];
		}


		private void DeleteCloud()
		{
			int idx = UnityEngine.Random.Range(0, 3);
			PlaySound(0, idx);
			PieceManager.action.GimmickDamage(PieceManager.PieceState.karaoke_machine, Container, 1);
			Container.ScaleAndDestroy();
		}
    }
}
