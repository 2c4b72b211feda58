/*
 * Friend-side gimmick that loses one Hp to every kind of hit, passes the new Hp to bossChild, and
 * then starts an attack animation. The attack flag blocks further animations until the animator
 * calls AnimCallFunc with 8003. That callback plays a particle, hits one random snow piece through
 * Skill0, returns Situation from Action to Ready and clears the flag.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Utility;

namespace GameScene.Object
{
	public class FriendSnow : Gimmick {

		// 攻撃したかどうか
		private bool attack = false;

		// 読み込むファイルのリスト
		private string[] audioClipFiles = new string[] {
			"friend_boss_attack_puzzlese",
			"makoto_match_puzzlese"
		};
		
		//=========================================
		// 初期化
		//=========================================
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
			Container.isFriend = true;
			bossChild.Init(this,true);
			bossChild.SetHp(Hp,5.0f,0.1f,false);
		}
		public override void SkillDamage () { Damage ();} // みき
		public override void SkillDamage ( int num ) { Damage ();} // みき
		public override void PowerDamage (PieceManager.PieceState powerState) { Damage();} // パワー
		public override void GimmickDamage (Piece gim = null) { Damage (); } // ふれんど
		public override void Damage (int x,int y) { Damage ();} // 消え物
		public override void BeginOfTurn () {}
		
		/// <summary>
		/// Damage this instance.
		/// </summary>
		private void Damage(){
			// Every override funnels here, so each hit costs exactly one Hp whatever the route;
			// SkillDamage(int) ignores its num.
			--Hp;
			
			// サウンドの再生
			PlaySound(0, 0);
			
			bossChild.Damage(Hp,false);
			
			// Hits landing while an attack animation is pending still cost Hp but do not queue
			// another attack.
			if(attack){
				return;
			}
			attack = true;
			BossAnimation();
			
		}

		/// <summary>
		/// Skill0
		/// 雪を降らす
		/// </summary>
		private void Skill0()
		{
			List<Piece> pieces = PieceManager.GetRandomPiece(PieceManager.PieceState.snow,1);
			for (int i = 0; i < pieces.Count; i++)
			{
				// Unity's bool conversion skips entries that are null or destroyed.
				if (pieces[i])
				{
					PieceManager.action.InstantiateParticle(pieces[i].Position, 74);
					pieces[i].GimmickDamage(Container);
				}
			}
		}

		private void DamageIdleReturn(){
			bossChild.Damage(Hp,false);
		}
		
		/// <summary>
		/// Bosses the animation.
		/// 雪の呼び出し演出
		/// </summary>
		private void BossAnimation(){
			Situation = PieceManager.PieceSituation.Action;
			bossChild.ChildTrigger();
		}

		/// <summary>
		/// Animations the call func.
		/// </summary>
		/// <param name="param">Parameter.</param>
		public override void AnimCallFunc(int param) {
			if(param == 8003){
				PieceManager.action.InstantiateParticle(Position,74,-40f);
				Skill0();
				// Situation is reset only while it is still Action, so a Situation set elsewhere
				// during the animation is kept.
				if(Situation == PieceManager.PieceSituation.Action){
					Situation = PieceManager.PieceSituation.Ready;
				}
				attack = false;
			}
		}
	}
}
