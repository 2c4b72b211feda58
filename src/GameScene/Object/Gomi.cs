/*
 * Obstacle piece that loses one Hp per hit and spawns a particle each time. While Hp remains, it
 * plays a sound and fires the CloudAppear trigger.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;
using DG.Tweening;

namespace GameScene.Object
{
	public class Gomi : Gimmick
	{
		/// <summary>
		/// Inits the process inside.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="data">Data.</param>
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(7);
			
			PieceManager.action.LoadParticle(15);
		}
		
		/// <summary>
		/// Skills the delete.
		/// </summary>
		public override void SkillDelete()
		{
			Hp = 0;
			getDamage();
		}
		
		public override void PowerDamage (PieceManager.PieceState powerState){getDamage();}
		public override void Damage (int matchX, int matchY){getDamage();}
		public override void GimmickDamage (Piece gim = null) {getDamage();}
		
		public void getDamage(){
			--Hp;
			
			PieceManager.action.InstantiateParticle(Position,15);

			if(Hp <= 0)
			{
				// The dead flag keeps a further hit at 0 Hp or below from running IncreaseTarget
				// again.
				if(dead)
				{
					return;
				}
				dead = true;
				IncreaseTarget();
				return;
			}
			
			PlaySound(0, 0);
			Animator.SetTrigger("CloudAppear");
		}
		
		private void ChangeSprite(){
			if(Hp <= 0){
				return;
			}
			
			// The sprite index follows the remaining Hp, e.g. Hp 2 shows mySprites[1]; the guard
			// above keeps the index from going negative.
			Render.sprite = mySprites[Hp-1];
		}
		
		//ターゲットを増やす
		private void IncreaseTarget(){
			PlaySound(0, 1);
			
			// When CheckTarget returns true, the piece is not destroyed here.
			if(!Container.CheckTarget(true, 170, false, false)){
				Container.ScaleAndDestroy(false,false,0.3f);
			}
		}
	}
}
