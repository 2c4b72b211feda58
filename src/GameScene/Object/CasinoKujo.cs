/*
 * A boss that shows its Hp through bossChild and throws casino pieces onto the board on its own
 * turn counter. EndOfTurn counts sozai[0] up to Container.limit and then starts the throw
 * animation. AnimCallFunc(8003) does the throw, returns Situation to Ready and starts piece
 * movement. A skill wait stored in sozai[4] pauses the throw counter until it runs out. Every
 * damage route removes 1 Hp, and counted skill damage removes num - 1 more.
 */
namespace GameScene.Object{
using UnityEngine;
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;

public class CasinoKujo : Gimmick {

	public CasinoKujo(){
	}
	public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data){
		Container.isBoss = true;
		bossChild.Init (this);
		bossChild.SetHp (Hp,5f,0.1f);
	}

	public override void SaveDataFukki(){
	}
		
	public override void SkillWait(int round){
		sozai [4] = round;
		Debug.Log (sozai [4]);
		Debug.Log ("スキルWait");
		bossChild.SkillWait (2);
	}

	public override void PowerDamage(PieceManager.PieceState powerState){
		Damage ();
	}

	public override void GimmickDamage(Piece gim = null){
		Damage ();
	}

	public override void SkillDamage(){
		Damage ();
	}

	public override void SkillDamage(int num){
		Hp = Hp - num + 1;
		Damage ();
	}

	public override void Damage(int matchX,int matchY){
		Damage ();
	}

	public override void BeginOfTurn(){
	}

	public override void EndOfTurn(){
		//ターンエンド時の判定とアニメーション
		if (sozai [4] > 0) {
			sozai [4]--;
			if (sozai [4] < 0) {
				sozai [4] = 0;
			}
			if (sozai [4] == 0) {
				DamageIdleReturn ();
			}
			return;
		}
		//ボスの投擲
		sozai [0] ++;
		// For example, with limit 3 the counter goes 1, 2, 3, resets to 0, and the boss throws
		// every third turn.
		if (sozai [0] >= Container.limit) {
			sozai [0] = 0;
			//投擲ターン
			BossAnimation ();
		}
	}

	private void Damage(){
		//　ダメージ処理
		Hp -= 1;
		bossChild.Damage (Hp,true);
		//消滅した場合
		if (Hp <= 0) {
			// dead makes the removal happen once, even if more hits arrive after Hp reaches zero.
			if (dead) {
				return;
			}
			dead = true;
			PlaySound (1, 4);
			GimDelete (Id,false,Pa[1]);
		} else {
			int i = UnityEngine.Random.Range (0, 3);
			PlaySound (0,i);
			PieceManager.action.InstantiateParticle (Position,Pa[0],-5,null);
			// During a skill wait the damage image is kept; EndOfTurn restores it when the wait
			// ends.
			if (sozai [4] > 0) {
				return;
			}
			DamageIdleReturn ();
		}
	}

	private void DamageIdleReturn(){
		//画像を戻す
		bossChild.Damage (Hp,false);
	}

	private void BossAnimation(){
		//投擲ターン
		Situation = PieceManager.PieceSituation.Action;
		bossChild.ChildTrigger ();
	}

	public override void AnimCallFunc(int param){
		if(param == 8003){
				PlaySound (2,3);
				//吐出
				InstantiatieRandomCasinoGimmick ();
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
				StartPieceMove (1, 0.35f);	
		}

	}

	private void InstantiatieRandomCasinoGimmick(){
		//アクセッサリの数に依存して数が増える
		for (int j = 0; j < Acquisition; j++) {
			int i = UnityEngine.Random.Range (0, 3);
			int num = 0;
			if (i == 1 || i == 2) {
				num = UnityEngine.Random.Range (0, 3);
			}
			PieceManager.action.ChangePiecebyId (PieceManager.PieceState.normal, Tg [i] + num, 1, Pa [2]);
		}
	}
}
}
