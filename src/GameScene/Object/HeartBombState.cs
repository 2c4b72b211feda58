/*
 * Two-stage bomb: the first counted hit lights it (HeartOn) and the second explodes it, calling
 * bombRhombus around its position. AnimCallBack destroys the piece after the effect. Which hits
 * count depends on the route and on the current Hp.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
	public class HeartBombState : Gimmick
	{
		/// <summary>
		/// 初期（★３）
		/// </summary>
		private Sprite MySprite;

		/// <summary>
		/// Inits the process inside.
		/// </summary>
		/// <param name="pos">Position.</param>
		/// <param name="data">Data.</param>
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(1);
		}
				
		public override void SaveDataFukki () {
			// Restores the lit look for a piece saved at one Hp.
			if(Hp <= 1) {
				Animator.SetTrigger("HeartOn");
			}
		}
		
		//=========================================
		// 削除
		//=========================================
		public override void SkillDelete(){
			Hp = 0;
			damageProcess();
		}
		
		//=========================================
		// ダメージ
		//=========================================
		public override void SkillDamage(){
			if (dead)
			{
				return;
			}
			
			// Skill damage only lights an unlit bomb; at Hp 1 it is ignored.
			if (Hp == 2) {
				damageProcess();
			}
		}
		
		public override void PowerDamage(PieceManager.PieceState powerState) { damageProcess(); } // パワー
		//=========================================
		// アルバイト編
		// ダメージ
		//=========================================
		public override void GimmickDamage(Piece piece){
			damageProcess();
		}
		//=========================================
		// 巻き込まれた時
		//=========================================
		public override void Damage(int matchX, int matchY){
			// Nearby matches do nothing to an unlit bomb but explode a lit one: Hp 2 stays 2,
			// while Hp 1 drops to 0.
			if (Hp == 2){
				return;
			}else if (Hp == 1){
				damageProcess();
			}
		}
		
		private void damageProcess() {
			--Hp;
			if (Hp <= 0){
				// The dead flag stops repeated hits at 0 Hp from exploding the bomb twice.
				if(dead)
				{
					return;
				}
				dead = true;
				PlaySound(0, 1);
				PieceManager.action.InstantiateParticle(Position,Pa[0]);
				Animator.SetTrigger("HeartBaku");
				PieceManager.bombRhombus(Position,Container);
				return;
			} else {
				PlaySound(0, 0);
				Animator.SetTrigger("HeartOn");
			}
		}
		//=========================================
		// エフェクト後削除
		//=========================================
		public override void AnimCallBack() {
			Container.ScaleAndDestroy(false,false,0.3f);
		}
	}
}
