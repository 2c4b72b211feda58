/*
 * Moves toward houses, one step per stored tonakai charge. Only gimmick damage from a tonakai
 * piece adds a charge; match damage only plays a sound. damageAction spends one charge when no
 * step is running and starts a per-direction breadth-first search with house pieces as goals.
 * After each swap, WaitforCheck hits every adjacent house and chains another step while charges
 * remain. The moving flag and Situation keep the piece busy until the charges run out or no route
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameScene.Manager;

namespace GameScene.Object
{
	public class Santa : Gimmick {
		const int NO_SEARCH = -1;
		const int NOT_FOUND_GOAL = 9999;

		enum Direct{UP,RIGHT,DOWN,LEFT}

		/// <summary>
		/// Pending steps: raised on each tonakai hit and lowered when a step starts.
		/// </summary>
		int tonakai;
		bool moving;
		int minCost;
		Queue<Vector3> postQue = new Queue<Vector3>();
		int[] costOfWay = new int[Grid.Width * Grid.Height];
		Dictionary<Direct, int> goalCosts = new Dictionary<Direct, int>();
		public override void InitProcessInside(Vector2 pos,PieceDataManager.PieceDataStruct data){
			Debug.LogError ("Santa init + " + LastPos);
			Animator.runtimeAnimatorController = PieceManager.action.GetAnimator (9);
			PieceManager.action.LoadParticle(54);
		}

		public override void Damage(int matchX,int matchY){
			PlaySound (1, 0);
		}

		// 自身が受けたダメージ
		public override void GimmickDamage(Piece gim = null){
			if (!gim) return;
			Debug.LogError ("Santa damage + " + gim.state+LastPos);
			// Only tonakai damage adds a charge; with no attacker nothing happens.
			if (gim.State == PieceManager.PieceState.tonakai) {
				tonakai++;
				damageAction ();
			}
		}

		void damageAction()
		{
			Debug.LogError ("Santa damage + " +  LastPos);
			// A hit during a step only stores its charge; WaitforCheck consumes it once the step
			// ends.
			if (tonakai > 0 && !moving)
			{
				moving = true;
				tonakai--;
				Situation = PieceManager.PieceSituation.Moving;
				moveToJunkie();
			}
		}

		void moveToJunkie()
		{
			setFourSideGoalCosts();
			minCost = getMinCost();
			Container.runCortian(move);
		}

		void setFourSideGoalCosts()
		{
			goalCosts[Direct.UP] = getGoalCost(LastPos + Vector3.up);
			goalCosts[Direct.RIGHT] = getGoalCost(LastPos + Vector3.right);
			goalCosts[Direct.DOWN] = getGoalCost(LastPos + Vector3.down);
			goalCosts[Direct.LEFT] = getGoalCost(LastPos + Vector3.left);
		}

		int getMinCost()
		{
			int cost = NOT_FOUND_GOAL;
			foreach (KeyValuePair<Direct, int> C in goalCosts)
			{
				if (cost > C.Value)
				{
					cost = C.Value;
				}
			}

			return cost;
		}

		IEnumerator move()
		{
			// 動けるとこなかった時早期リターン
			if (minCost == NOT_FOUND_GOAL)
			{
				// The charge spent in damageAction is not returned when no route exists, and any
				// remaining charges stay stored.
				moving = false;
				Situation = PieceManager.PieceSituation.Ready;
				yield break;
			}

			Direct direct = Direct.UP;
			Vector3 nextPos = new Vector3();

			while (true)
			{
				// Draws directions until one with the lowest cost comes up; minCost was taken from
				// these four values, so one always matches.
				direct = PieceManager.RandEnum<Direct>();

				// 一番コストの少ない方角を選ぶまでループ
				if (goalCosts[direct] == minCost)
				{
					Debug.Log(direct + " に進む");
					getDirectPosition(direct, ref nextPos);
					PlaySound(0, 1);
					PieceManager.gimSwapTime = 0.1f;
					yield return new WaitForSeconds(PieceManager.gimSwapTime);
					//次のゴールへ進もうとして、スワップ処理中にゴールにめり込む事があるので即値にしました。

					if (PieceManager.isGimmick(nextPos,false) == false)
					{
						PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.5f);
					}
					else
					{
						moveToJunkie();
					}

					// This 0.5 s wait equals the duration passed to the swap and runs in both
					// branches before WaitforCheck starts.
					yield return new WaitForSeconds(0.1f + 0.4f);

					Container.runCortian(WaitforCheck);
					break;
				}
			}
		}
		IEnumerator WaitforCheck()
		{
			// Each house next to the new position takes gimmick damage from this container,
			// followed by a 0.3 s pause.
			List<Piece> house = PieceManager.GetNearPieceAll(LastPos, PieceManager.PieceState.house);

			if(house.Count > 0){
				Debug.LogError("Santa house + "+LastPos);
				for (int i = 0;i < house.Count;i++)
				{
					if(house[i]){
						house[i].GimmickDamage(Container);
					}
				}
				PlaySound(0, 2);
				yield return new WaitForSeconds(0.3f);
			}

			if (tonakai > 0)
			{
				// moving is cleared first so damageAction's guard lets the next step start.
				// Example: two stored charges after a step give one more step and leave one
				// charge.
				moving = false;
				damageAction();
			}
			else
			{
				moving = false;
				Situation = PieceManager.PieceSituation.Ready;
			}
		}

		void getDirectPosition(Direct direct, ref Vector3 nextPos)
		{
			switch (direct)
			{
				case Direct.UP:
					nextPos = LastPos + Vector3.up;
					break;

				case Direct.RIGHT:
					nextPos = LastPos + Vector3.right;
					break;

				case Direct.DOWN:
					nextPos = LastPos + Vector3.down;
					break;

				case Direct.LEFT:
					nextPos = LastPos + Vector3.left;
					break;

				default:
					direct = Direct.UP;
					nextPos = LastPos + Vector3.up;
					break;
			}
		}

		void initSearch(Vector3 startPos)
		{
			postQue.Clear();
			postQue.Enqueue(startPos);

			for (int i = 0; i < costOfWay.Length; ++i)
			{
				costOfWay[i] = -1;
			}

			setWayCost(startPos, 0);
		}

		int getGoalCost(Vector3 startPos)
		{
			// Off-board or gimmick-occupied neighbours get the sentinel cost without a search.
			if (PieceManager.checkArea(startPos) == false || PieceManager.isGimmick(startPos,false))
			{
				return NOT_FOUND_GOAL;
			}

			initSearch(startPos);

			while (postQue.Count != 0)
			{
				// 幅優先
				Vector3 p = postQue.Dequeue();
				// In breadth-first order, the first cell beside a house has the fewest steps; the
				// +1 counts the step into the start cell.
				if (isJunkieAround(p))
				{
					return getWayCost(p) + 1;
				}

				setNextSearch(p, Vector3.up);
				setNextSearch(p, Vector3.right);
				setNextSearch(p, Vector3.down);
				setNextSearch(p, Vector3.left);
			}

			// ゴールなし
			return NOT_FOUND_GOAL;
		}

		bool isJunkieAround(Vector3 pos)
		{
			int X = (int)pos.x;
			int Y = (int)pos.y;
			if (isJunkiy(X, Y + 1) || isJunkiy(X + 1, Y) ||
			    isJunkiy(X, Y - 1) || isJunkiy(X - 1, Y))
			{
				return true;
			}
			return false;
		}

		void setNextSearch(Vector3 nowPos, Vector3 direction)
		{
			Vector3 nextPos = nowPos + direction;
			if (PieceManager.checkArea(nextPos) &&
			    PieceManager.isGimmick(nextPos,false) == false &&
			    isNeedSearch(nowPos, direction))
			{
				postQue.Enqueue(nextPos);
				setWayCost(nextPos, getWayCost(nowPos) + 1);
			}
		}

		bool isNeedSearch(Vector3 pos, Vector3 direct)
		{
			Vector3 nextPos = pos + direct;
			// With unit steps, a reached cell never gets cheaper later, so in practice only
			// unreached cells are enqueued.
			if (getWayCost(nextPos) == NO_SEARCH || getWayCost(nextPos) > getWayCost(pos) + 1)
			{
				return true;
			}
			return false;
		}

		void setWayCost(Vector3 pos, int cost)
		{
			costOfWay[(int)pos.x * Grid.Width + (int)pos.y] = cost;
		}

		int getWayCost(Vector3 pos)
		{
			return costOfWay[(int)pos.x * Grid.Width + (int)pos.y];
		}

		bool isJunkiy(int x, int y)
		{
			if (PieceManager.checkArea(x, y))
			{
				Piece p = PieceManager.PieceMap[x * Witdh + y];
				// Only house pieces count as goals for this search.
				if (p && p.State == PieceManager.PieceState.house)
				{
					return true;
				}
			}
			return false;
		}
	}

}
