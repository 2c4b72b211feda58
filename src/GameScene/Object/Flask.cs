/*
 * A flask gimmick that either upgrades or explodes when hit by pieces whose state equals Tg[0].
 * Hits with a matching Acquisition are counted over a 0.1 second window by WaitAndCheck: a single
 * hit upgrades through HotelUp, while more hits in the window trigger BombEffect. A hit with the
 * other Acquisition explodes at once. Once sozai[0] passes 3, the flask turns into the Tg[1]
 * piece.
 */
using UnityEngine;
using System.Collections;
using GameScene.Manager;
using System.Collections.Generic;

namespace GameScene.Object
{
	public class Flask : Gimmick
	{
		int count = 0;
		/// <summary>
		/// A child sprite created in InitProcessInside; HotelUp needs it set so it can swap between
		/// mySprites[4] and mySprites[5].
		/// </summary>
		SpriteRenderer flaskOrder = null;

		public override void InitProcessInside (Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
		{
			GameObject obj = PieceManager.action.InstantiateParticle (Vector3.zero, Pa [3], -5, Animator.transform);
			if (obj) {
				if (obj.GetComponent<SpriteRenderer> ()) {
					obj.transform.localPosition = new Vector3 (0.28f, 0.531f, -0.1f);
					obj.transform.localScale = new Vector3 (1.37f, 1.37f, 1.37f);
					flaskOrder = obj.GetComponent<SpriteRenderer> ();
					flaskOrder.sprite = mySprites [4];
				}
			}
		}

		public override void Damage (int x, int y)
		{
			PlaySound (0, 0);
		}

		public override void GimmickDamage (Piece gim = null)
		{
			if (!gim || (int)gim.State != Tg [0]) {
				return;
			}
			count++;
			if (this.Acquisition == gim.acquisition) {
				// Only the first hit starts the coroutine; later hits within the window just raise
				// count, so two quick hits leave count at 2 and cause a bomb.
				if (count == 1) {
					Container.runCortian (WaitAndCheck);
				}
			} else {
				BombEffect ();
			}
		}

		private IEnumerator WaitAndCheck()
		{
			yield return new WaitForSeconds (0.1f);
			if (count > 1) {
				BombEffect ();
			} else {
				HotelUp ();
			}
		}

		/// <summary>
		/// ホテルアップ！(≧≦)/
		/// </summary>
		private void HotelUp()
		{
			count = 0;
			sozai [0] += 1;
			if (sozai [0] > 3) {
				if (dead) {
					return;
				}
				dead = true;
				PlaySound (1, 2);
				PieceManager.action.InstantiateParticle (Position, Pa [2], -5);
				Container.ChooseClass (Position, PieceDataManager.GetPieceData (Tg [1]), false, false);
			} else {
				// Acquisition and sozai[1] flip between 0 and 1 on each upgrade, so the accepted
				// hit side alternates and the order sprite toggles between index 4 and index 5.
				this.Acquisition = 1 - this.Acquisition;
				Render.sprite = mySprites [sozai [0]];
				sozai [1] = 1 - sozai [1];
				flaskOrder.sprite = mySprites [4 + sozai [1]];
				PieceManager.action.InstantiateParticle (Position, Pa [0], -5);
			}
		}

		/// <summary>
		/// 連鎖ボム！(｀・ω・´)
		/// </summary>
		private void BombEffect()
		{
			PlaySound (1, 1);
			PieceManager.action.InstantiateParticle (Position, Pa [1], -5);
			PieceManager.action.PowerProcess (PieceManager.PowerType.initiatingBomb, LastPos, this.Type, false);
			GameObject num = PieceManager.action.numberSkill;
			for (int i = 0; i < 4; i++)
			{
				PieceManager.action.InstantiateParticle (new Vector2 (0, 0), Pa [0], 0,
					PieceManager.action.numberSkill.gameObject.transform.GetChild (i).gameObject.transform);
			}
			StageManager.SubSkill_TurnChanger (Container.limit);
			Container.ScaleAndDestroy (false, false);
		}
	}
}
