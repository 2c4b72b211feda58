/*
 * A friendly piece fixed at Hp 1 that acts as a two-state switch. Any kind of damage sets Match
 * and shows mySprites[1]. A later Destory call does not remove the piece; instead it clears Match,
 * shows mySprites[0] and fires a horizontal or vertical arrow power from its cell. At each end of
 * turn, MakiMove moves it one step onto a random free neighbouring cell.
 */
using UnityEngine;
using System.Collections;
using GameScene.Manager;
using System.Collections.Generic;

namespace GameScene.Object
{
	public class FriendAoyamaMatch : Gimmick
	{
		bool attack = false;

		string[] audioClipFiles = { "friend_boss_attack_puzzlese", "aoyama_puzzle002_puzzlese" };

		public override void InitProcessInside (Vector2 pos, GameScene.Manager.PieceDataManager.PieceDataStruct data)
		{
			Hp = 1;
			Container.isFriend = true;
		}

		public override void SkillDamage ()
		{
			Damage ();
		}

		public override void SkillDamage (int num)
		{
			Damage ();
		}

		public override void PowerDamage (GameScene.Manager.PieceManager.PieceState powerState)
		{
			Damage ();
		}

		public override void GimmickDamage (Piece gim = null)
		{
			Damage ();
		}

		public override void Damage (int matchX, int matchY)
		{
			Damage ();
		}

		public override void BeginOfTurn()
		{
		}

		public override void EndOfTurn ()
		{
			Container.runCortian (MakiMove);
		}

		#region ギミックイベント : private 関数
		private void Damage()
		{
			Hp = 1;
			PlaySound (0, 0);
			Match = true;
			Render.sprite = mySprites [Hp];
		}

		private void Skill0(int num)
		{
			PieceManager.action.InstantiateParticle (new Vector2(-4.98f, 7.56f), 74, -126);
			GameManager.action.MoveCount = num;
		}

		private IEnumerator MakiMove ()
		{
			Situation = PieceManager.PieceSituation.Moving;

			int count = 0;
			// Loops until one swap happens. An occupied, non-dropping target makes it pick again,
			// and having no free neighbour ends the loop.
			while (count < 1) {

				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly ( LastPos, true);
				if (nextPos != PieceManager.nilVector3) {

					PieceManager.gimSwapTime = 0.1f;

					Piece gim = PieceManager.PieceMap [(int)nextPos.x * Grid.Width + (int)nextPos.y];
					if (!gim || (gim && gim.drop)) {
						PieceManager.SwapGimmickPiece (this.Container, Position, nextPos, 0.4f, 0f, false);
					} else {
						continue;
					}
					count++;
					yield return new WaitForSeconds (0.42f);
				} else {
					break;
				}
			}
			// Ready is restored only if Situation is still Moving after the swap wait.
			if (Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
		}
		#endregion

		public override void Destory (bool special = false, bool gimmick = false, bool power = false, bool noAction = false)
		{
			// Without a prior hit nothing happens, so the piece survives destroy calls until it is
			// armed again.
			if (!Match)
				return;
			Match = false;
			Hp = 0;
			Render.sprite = mySprites [this.Hp];
			// Random.Range with int bounds excludes 2, so each arrow direction has a 1 in 2
			// chance.
			int rand = Random.Range (0, 2);
			if (rand == 0) {
				PieceManager.action.PowerProcess (PieceManager.PowerType.arrowHorizontal, LastPos, this.Type, false);
			} else {
				PieceManager.action.PowerProcess (PieceManager.PowerType.arrowVertical, LastPos, this.Type, false);
			}
		}
	}
}
