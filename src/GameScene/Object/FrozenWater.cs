/*
 * Water gimmick that can spread. At each end of turn, if no instance was hit this turn, one
 * instance asks PieceManager.CheckGimmicks for a cell and turns it into a new frozen_water piece.
 * The static isDamaged, dicision_random and frozenwater_count are shared by all instances, so one
 * hit or one spawn in a turn holds back every other instance. The count also picks the sound for
 * the last removal. SkillWait locks an instance for a number of turns through sozai[4].
 */
using System;
using UnityEngine;
using GameScene.Manager;
using GameScene.Utility;
using System.Collections;

namespace GameScene.Object
{
	public class FrozenWater : Gimmick
	{
		//座標を保持する
		private Vector3 posi_new;
		
		//	判定
		private static bool isDamaged = false;
		
		//	出てくるピースをランダムで指定
		private static bool dicision_random = false;
		
		//	スキルで待機中かどうか
		private bool wait = false;
		
		//	このギミックの数
		private static int frozenwater_count = 0;
		/// <summary>
		/// Per instance, so EndOfTurn runs its body at most once between two BeginOfTurn calls.
		/// </summary>
		private bool end = false;

		#region implemented abstract members of Gimmick

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
		{
			// Paired with the decrement in Delete; the count reaches 0 only when the last instance
			// is removed.
			frozenwater_count++;
			Container.runCortian(init_coroutine);
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(11);
			Animator.SetTrigger("FeedIn");
			Situation = PieceManager.PieceSituation.Moving;
			PieceManager.action.LoadParticle(44);
			PieceManager.action.LoadParticle(47);
			PieceManager.WaterAru = true;
			PieceManager.action.InstantiateParticle(Position,44);

		}

		/// <summary>
		/// Skills the delete.
		/// </summary>
		public override void SkillDelete()
		{
			Debug.Log("Skill Damage ,be Deleted");
			Container.ScaleAndDestroy(false,false,0.3f);
		}

		/// <summary>
		/// Skills the wait.
		/// </summary>
		/// <param name="num">Number.</param>
		public override void SkillWait(int num)
		{
			// Stores num + 1 turns. E.g. num 2 stores 3, which BeginOfTurn counts down over three
			// turns; the fourth turn restores the sprite and colour.
			sozai [4] = num+1;
			wait = true;
			
			AudioManager.PlaySoundEffect(AudioManager.GameSe.water_lock,1.0f);
			
			Render.color = new Color(0.5f,0.5f,0.5f,1f);
		}

		/// <summary>
		/// Piece.actionのPlayerDamageで呼ばれている
		/// </summary>
		public override void Damage(int matchX, int matchY){
			DamageProcess();
		}

		/// <summary>
		/// ダメージプロセス
		/// </summary>
		private void DamageProcess(){
			// Static, so one damaged instance stops every instance from spreading this turn.
			isDamaged = true;//ダメージを受けました
			Hp -= 1;//土台を削る
			if(Hp <= 0)
			{
				Animator.SetTrigger("FeedOut");//ダメージを受けました

				Delete();
			}
			else
			{
				PlaySound(1, 2);
			}
		}
		/// <summary>
		/// ピースが移動時
		/// </summary>
		public override void BeginOfTurn(){
			isDamaged = false;//ダメージを受けていない
			end = false;
			dicision_random = false;//出現判定ができる状態
			Situation = PieceManager.PieceSituation.Ready;
			
			if (sozai[4] > 0){
				sozai[4]--;
			}else if (wait){
				wait = false;
				Render.sprite = mySprites[0];
				Render.color = new Color(255,255,255,255);
			}
		}
		/// <summary>
		/// ピースが移動し終わった時
		/// </summary>
		public override void EndOfTurn(){
			if(end) {
				return;
			}
			end = true;

			if (PieceManager.WaterOrDoro){
				return;
			}
			
			// A locked instance never spreads.
			if (sozai[4] > 0){
				return;
			}
			
			//ダメージ受けていない時☆Gimmickのチェック☆かつ出現判定　できる時
			if(!isDamaged&&!dicision_random){//
				posi_new = PieceManager.CheckGimmicks(State);

				// Coordinates of -1 mean CheckGimmicks found no cell.
				if(posi_new.x != -1.0f && posi_new.y != -1.0f)
				{
					Piece piece = PieceManager.PieceMap[(int)posi_new.x*Witdh+(int)posi_new.y];
					// An existing piece is converted in place, while an empty cell gets a newly
					// instantiated piece.
					if (piece) {
						piece.ChooseClass(piece.Position,GameScene.Manager.PieceDataManager.GetPieceData((int)PieceManager.SummonType.frozen_water),false,false);
					} else {
						PieceManager.action.PieceInstantiate((int)posi_new.x, (int)posi_new.y,null,(int)PieceManager.SummonType.frozen_water);
					}
					// Static, so later instances skip spawning until the next BeginOfTurn.
					dicision_random = true;
				}
			}
		}
		#endregion

		/// <summary>
		/// Inits the coroutine.
		/// </summary>
		/// <returns>The coroutine.</returns>
		private IEnumerator init_coroutine()
		{
			yield return new WaitForSeconds(0.15f);
			Render.sprite = mySprites[0];
			yield return new WaitForSeconds(0.3f);
			if(Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
			if(GameManager.action.PuzzleScore == 0) {
				yield break;
			}
			PlaySound(0, 1);
		}
		
		/// <summary>
		/// Delete this instance.
		/// </summary>
		private void Delete()
		{
			frozenwater_count--;

			PieceManager.action.InstantiateParticle(Position,47);

			if(frozenwater_count == 0)
			{
				PlaySound(0, 3);
			}
			else
			{
				PlaySound(0, 1);
			}
			Container.ScaleAndDestroy(false,false,0.3f);
		}
		
	}
}
