/*
 * Runs the falling and end-of-turn phase of the board for this partial PieceManager. The static
 * helpers decide whether an empty cell is refilled straight down or by a diagonal slide. They read
 * pieces from pieceMap and walls from GimmickManager.fixGimmicks, and both arrays are indexed as x
 * * Grid.width + y. chekNoMove starts WaitForEndofTurn, which polls until no piece is busy, runs
 * the end-of-turn hooks, polls again, and then hands over to IEcheckNoMove. IEcheckNoMove re-seats
 * misplaced pieces, deletes pieces no longer on the map, judges clear or loss and plays chain
 * feedback. The rest covers map lookups, per-turn broadcasts, gimmick spawning, two-cell wall
 * checks and the rules for combining two swapped power pieces.
 */
using UnityEngine;
using GimmickManager = GameScene.Manager.GimmickManager;
using System;
using GameScene.Object;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using torretroLib;
using multi;

namespace GameScene.Manager
{
	public partial class PieceManager : Grid
	{
        /// <summary>
        /// Checks the next drop to the specified place.
        /// 指定された場所に、ピースがおちてくるかどうか
        /// </summary>
        /// <returns>当該地点に元来落ちてくるか</returns>
        /// <param name="x">The x coordinate.</param>
        /// <param name="y">The y coordinate.</param>
        /// <param name="down">下向きかどうか</param>
        public static bool IsNextDrop (int x, int y, bool down = false)
		{
            // Out-of-range coordinates fall through to false. An occupied cell also returns false,
            // so true always means an in-bounds empty cell.
            if (x >= 0 && y >= 0 && x < Grid.width && y < Grid.height) {
				FixGimmick gimmick = GimmickManager.fixGimmicks [x * Grid.width + y];
				//0発見
				if (pieceMap [x * Grid.width + y] == null) {
					if (!down) { //真下向きじゃなかったら問答無用
						return true;
					}
					// With down set, the cell is refused when its own gimmick is a Type 2 wall or
					// the cell at y + 1 is a Type 4 wall. For example, an empty (3,4) with a Type
					// 4 wall at (3,5) returns false.
					if (gimmick.Type != 2 || gimmick.state != GimmickManager.FixGimmickState.wall) {
						if (y + 1 < Grid.Height) {
							FixGimmick second_gimmick = GimmickManager.fixGimmicks [x * Grid.width + (y + 1)];
							//下にある空間が下向きのヴァリアブルウォールだった場合NO!
							if (second_gimmick.Type == 4 && second_gimmick.state == GimmickManager.FixGimmickState.wall) {
								return false;
							}
						}
						return true;
					} else {
						return false;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Decides whether (x, y) may be filled by a slide from the neighbouring column, x - 1 when
		/// isleft and x + 1 otherwise. It checks wall combinations first, then CheckUpForDiagonal,
		/// CheckIceFloor and checkBlock on that column. Every path not ending in checkBlock
		/// returning true yields false.
		/// </summary>
		public static bool IsDiagonal (bool isleft, int x, int y)
		{
			// x is compared against height rather than width, so this guard only matches the board
			// bounds while the board is square.
			if (y < 0 || y >= height || x < 0 || x >= height) {
				Debug.LogError ("LaterCheckError" + x + " + " + y);
				return false;
			}

			// The last row (y + 1 == height) has no cell below it, so it never allows a diagonal
			// fill.
			if (y + 1 < height) {
				GimmickManager.FixGimmickState variableState = GimmickManager.FixGimmickState.wall;
				FixGimmick first_wall_gimmick = GimmickManager.fixGimmicks [x * Grid.width + y];
				FixGimmick second_wall_gimmick = GimmickManager.fixGimmicks [x * Grid.width + (y + 1)];

				//真下方向にドロップする事をはじめから止めている
				bool isleftwall = false; //真下に向かうビンディングウォール
				// isleftwall is set when a straight drop into this column is already walled off: a
				// Type 2 wall on this cell or a Type 4 wall on the cell at y + 1.
				if ((first_wall_gimmick.state == variableState && first_wall_gimmick.Type == 2)
					|| (second_wall_gimmick.state == variableState && second_wall_gimmick.Type == 4)) {
					isleftwall = true;
				}

				//真下より一段したに方向壁があればもっと自由にやる
				if (isleft && (x - 1) >= 0) {
					// Worked example for isleft at (3,2): first is (3,2), second is (3,3), third
					// is (2,2) and fourth is (2,3). Later, CheckUpForDiagonal scans column 2 from
					// row 3, and CheckIceFloor tests (2,2) toward column 1.
					FixGimmick third_wall_gimmick = GimmickManager.fixGimmicks [(x - 1) *
						Grid.width + y]; //ひだり
					FixGimmick fourth_wall_gimmick = GimmickManager.fixGimmicks [(x - 1) * 
						Grid.width + (y + 1)]; //左下
					
					bool s1wall = false; //左下に行くかどうか(右下から)
					bool isleftsidewall = false;//左下に行くかどうか(左の真下から)
					bool isrightsidewall = false;
					// Each flag marks one wall pair that closes one side of the diagonal. The fill
					// is refused when any two of them block both the straight path and the side
					// path together.
					if ((second_wall_gimmick.state == variableState && second_wall_gimmick.Type == 3) ||
						(fourth_wall_gimmick.state == variableState
						&& fourth_wall_gimmick.Type == 1)
					) {
						s1wall = true;
					}

					if ((first_wall_gimmick.state == variableState && first_wall_gimmick.Type == 3) || (third_wall_gimmick.state == variableState
							&& third_wall_gimmick.Type == 1)) {
						isrightsidewall = true;
					}

					if ((third_wall_gimmick.state == variableState && third_wall_gimmick.Type == 2) || (fourth_wall_gimmick.state == variableState && fourth_wall_gimmick.Type == 4)
					) {
						isleftsidewall = true;
					}

					//左右に壁があって左下にいけない
					if ((isleftwall && isleftsidewall) || ((isrightsidewall)
							&& s1wall) || ((isrightsidewall && isleftsidewall))
						|| (isleftwall && s1wall)
					) {
						// Being blocked on both sides ends the check before any piece in the
						// neighbouring column is looked at.
						return false;
					}
					// The slide is only considered when the neighbouring column cannot feed pieces
					// straight down itself, as judged by CheckUpForDiagonal.
					if (CheckUpForDiagonal (x - 1, y + 1)) { //左上にピースがあったら
						// An ice floor on the neighbouring cell that slopes away from this column
						// cancels the slide. x - 2 must exist for this check to run.
						if (x - 2 >= 0 && CheckIceFloor (x - 1, y, x - 2)) {
							return false;
						}
						// If checkBlock returns false, control falls to the final return false.
						if (checkBlock (x - 1, y + 1)) {
							return true;
						}
					}
				} else if (!isleft && ((x + 1) < width)) {
					// Mirror of the left branch, using column x + 1. The Type numbers are swapped:
					// 1 stands in for 3 in the s1wall and side tests.
					FixGimmick third_wall_gimmick = GimmickManager.fixGimmicks [(x + 1) *
						Grid.width + y]; //みぎ
					FixGimmick fourth_wall_gimmick = GimmickManager.fixGimmicks [(x + 1) * 
						Grid.width + (y + 1)]; //右下
					
					bool s1wall = false; //右下に行くかどうか(左下から)
					bool istoprightwall = false; //右下に行くかどうか(右の真下から)
					bool isleftsidewall = false;
					// s1wall here uses Type 1 on the cell at y + 1 and Type 3 on the right-hand
					// cell at y + 1, the reverse of the left case.
					if ((second_wall_gimmick.state == variableState && second_wall_gimmick.Type == 1) ||
						(fourth_wall_gimmick.state == variableState
						&& fourth_wall_gimmick.Type == 3)
					) {
						s1wall = true;
					}

					if ((first_wall_gimmick.state == variableState 
							&& first_wall_gimmick.Type == 1) ||
						(third_wall_gimmick.state == variableState 
							&& third_wall_gimmick.Type == 3)) {
						isleftsidewall = true;
					}

					if ((third_wall_gimmick.state == variableState 
							&& third_wall_gimmick.Type == 2) ||
						(fourth_wall_gimmick.state == variableState 
							&& fourth_wall_gimmick.Type == 4)) {
 						istoprightwall = true;
					}

					//左右に壁があって左下にいけない
					if ((isleftwall && istoprightwall) ||
						(isleftsidewall && s1wall) ||
						(isleftsidewall && istoprightwall) ||
						(isleftwall && s1wall)
					) {
							return false;
					}

					//右上にピースがあったらtrue
					if (CheckUpForDiagonal (x + 1, y + 1)) {
						// The x + 2 < Width guard keeps CheckIceFloor from reading past the right
						// edge.
						if (x + 2 < Width && CheckIceFloor (x + 1, y, x + 2)) {
							return false;
						}
						if (checkBlock (x + 1, y + 1)) {
							return true;
						}
					}
				}
			}

			// Reached when y is the last row, when the neighbour column is off the board, or when
			// none of the tests above returned true.
			return false;
		}

		/// <summary>
		/// Reports whether column x is blocked from row y onward, which lets a diagonal slide take
		/// the cell. It needs y &gt;= 1 because it first reads the cell at y - 1.
		/// </summary>
		static bool CheckUpForDiagonal (int x, int y)
		{
			int num_y = y;
			GimmickManager.FixGimmickState variableState = GimmickManager.FixGimmickState.wall;
			// A Type 2 wall directly at y - 1 counts as blocked without scanning the column.
			FixGimmick gimmick = GimmickManager.fixGimmicks [x * Grid.width + (num_y - 1)];
			//真上に壁ギミックがあった場合だめ
			if (gimmick.state == variableState && gimmick.Type == 2) {
				return true;
			}
			// The scan walks toward larger y, bounded by Grid.width. The first blocking item wins:
			// a piece with drop false, a piece in state sle, or a Type 2 or Type 4 wall.
			while (num_y < Grid.width) {
				Piece piece = pieceMap [x * Grid.width + num_y];
				gimmick = GimmickManager.fixGimmicks [x * Grid.width + num_y];
				// For example, cells empty, empty, then a non-dropping piece give true. A
				// droppable normal piece met first gives false instead.
				if ((piece != null && piece.drop == false) || (piece
						!= null && piece.State == PieceState.sle) || 
					(gimmick.state == variableState && (
					gimmick.Type == 2 || gimmick.Type == 4)
				)) {
					return true;
				} else if (piece) {
					return false;
				}
				num_y++;
			}
			return false;
		}

		/// <summary>
		/// Returns true only when (x, y) is empty and holds an iceFloor gimmick whose Type points
		/// away from the slide. The result depends only on the gimmick at (x, y).
		/// </summary>
		static bool CheckIceFloor (int x, int y, int xplus)
		{
			Piece piece = pieceMap [x * Grid.width + y];
			FixGimmick gimmick = GimmickManager.fixGimmicks [x * Grid.width + y];
			// Nothing at all, or a plain piece on the cell, returns false, so a slide is only
			// cancelled by a bare ice floor.
			if (!piece && 
				gimmick && 
				gimmick.state == GimmickManager.FixGimmickState.iceFloor) {
				Piece plusPiece = pieceMap [xplus * Grid.width + y];
				FixGimmick plusGimmick = GimmickManager.fixGimmicks [xplus * Grid.width + y];
				if (!piece && 
					gimmick && 
					gimmick.state == GimmickManager.FixGimmickState.iceFloor) {
					// When xplus is smaller than x the check looks toward smaller x and needs Type
					// 1; otherwise it needs Type 0. From the left branch, CheckIceFloor(2, 2, 1)
					// tests Type 1.
					if (x > xplus) {
						if (gimmick.Type == 1) {
							return true;
						} else {
							return false;
						}
					} else {
						if (gimmick.Type == 0) {
							return true;
						} else {
							return false;
						}
					}
				} else {
					return false;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns false only when (x, y) holds a droppable piece that is not in state sle, and
		/// neither that cell nor the cell at y - 1 is a wall. Every other case counts as blocked.
		/// </summary>
		static bool checkBlock (int x, int y)
		{
			Piece piece = pieceMap [x * Grid.width + y];
			FixGimmick gimmick = GimmickManager.fixGimmicks [x * Grid.width + y];
			// An empty cell or a piece with drop false is blocked outright.
			if (!piece || (piece
					&& !piece.drop)) {
				return true;
			}
			// A piece in state sle counts as blocked even though it can drop.
			if (piece && piece.State == PieceState.sle) {
				return true;
			}
			if (!piece && gimmick.state
				!= GimmickManager.FixGimmickState.none) {
				return true;
			}
			// A wall gimmick on the cell itself blocks regardless of its Type.
			if (gimmick.state == GimmickManager.FixGimmickState.wall) {
				return true;
			}
				
			//右斜め右上判定。
			gimmick = GimmickManager.fixGimmicks [x * Grid.width + y - 1];
			//右上壁判定
			if (gimmick.state == GimmickManager.FixGimmickState.wall) {
				return true;
			}
			// Only a free, droppable piece with no wall above it falls through to false.
			return false;
		}

		/// <summary>
		/// Entry point into the end-of-turn sequence once pieces stop moving.
		/// </summary>
		void chekNoMove ()
		{
			// owariCheck stays true until IEcheckNoMove clears it, so repeated calls start only
			// one WaitForEndofTurn chain.
			if (!owariCheck) {
				owariCheck = true;
                Debug.Log("TestNewEndofTurn");
                StartCoroutine(WaitForEndofTurn(false));
            }
            // pieceDropRunning is cleared on every call, even when a chain is already running.
            // WaitForEndofTurn polls this flag.
            pieceDropRunning = false;
		}

        /// <summary>
        /// Polls the 81 cells every 0.1 s until no piece is busy, then runs the end-of-turn hooks.
        /// Called with gimCheck false, it restarts itself with true, so cascades caused by those
        /// hooks settle before IEcheckNoMove runs.
        /// </summary>
        IEnumerator WaitForEndofTurn(bool gimCheck = false)
        {
            Debug.Log("WaitForPiece");
            bool rakkaOver = true;

            // WaterSpawnCheck runs once per pass, after a short settle delay and before polling
            // starts.
            yield return new WaitForSeconds(0.15f);
            WaterSpawnCheck();
            int lCount = 0;
            while (rakkaOver)
            {
                lCount++;
                rakkaTime++;
                rakkaOver = false;
                yield return new WaitForSeconds(0.1f);
                // Any piece whose situation is neither Ready nor Waiting keeps the loop going for
                // another round.
                for (int i = 0; i < 9 * 9; i++)
                {
                    Piece piece = PieceMap[i];
                    if (piece && piece.situation != PieceSituation.Ready && piece.situation != PieceSituation.Waiting)
                    {
                        rakkaOver = true;
                        // After 300 rounds, about 30 s of 0.1 s waits, pieces still busy while
                        // nothing is running are forced to Ready and StopDrop is cleared.
                        if (lCount > 300 && !isRun && !pieceDropRunning)
                        {//残るパーツ破壊処理
                            Debug.LogError("Piece ERROR" + piece.State + "," + piece.Position + "," + piece.situation);
                            piece.situation = PieceSituation.Ready;
                            StopDrop = false;
                        }
                    }
                }
                // Any running flag keeps the loop alive. Only a fully idle board reaches
                // CheckWaitingPiece.
                if (isRun || pieceDropRunning || StopDrop || rakkaOver)
                {
                    rakkaOver = true;
                }
                else
                {
                    // Waiting pieces re-run their rules and get one more polling round. The loop
                    // exits only when none were waiting.
                    if (CheckWaitingPiece())
                    {
                        yield return new WaitForSeconds(0.1f);
                    }
                    else
                    {
                        break;
                    }
                }
                // rakkaTime counts rounds across passes and is reset in IEcheckNoMove and
                // CheckNumberOfUniquePiece. After 180 rounds without a reset, another piece kind
                // is added to the drop table.
                if (rakkaTime >= 180)
                {
                    CheckNumberOfUniquePiece(1);
                }
            }
            // The second pass, with gimCheck true, ends in IEcheckNoMove instead of repeating the
            // hooks.
            if (gimCheck) { StartCoroutine(IEcheckNoMove()); }
            else
            {
                // Piece hooks run before the game-wide hook, and the second polling pass then
                // waits for anything either of them set moving.
                callEndOfTurn();
                GameManager.action.callEndOfTurn();
                StartCoroutine(WaitForEndofTurn(true));
            }
        }

        /// <summary>
        /// Returns true if any piece was Waiting. As a side effect, every piece on the map ends up
        /// Ready.
        /// </summary>
        private bool CheckWaitingPiece()
        {
            bool waitingFlag = false;
            // The first loop readies all non-Waiting pieces, so each RuleCheck in the second loop
            // runs against a board where every other piece is already Ready.
            for (int i = 0; i < 9 * 9; i++)
            {
                Piece piece = PieceMap[i];
                if (piece && piece.situation != PieceSituation.Waiting)
                {
                    piece.situation = PieceSituation.Ready;
                }
            }
            for (int i = 0; i < 9 * 9; i++)
            {
                Piece piece = PieceMap[i];
                if (piece && 
                    piece.situation == PieceSituation.Waiting)
                {
                    piece.situation = PieceSituation.Ready;
                    piece.RuleCheck();
                    waitingFlag = true;
                }
            }
            // True sends WaitForEndofTurn round for another wait instead of finishing the turn.
            if (waitingFlag)
            {
                Debug.LogError("Piece Check");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Final end-of-turn step. It aborts if anything is still running. Otherwise it re-seats
        /// misplaced pieces, deletes pieces missing from the map, judges clear or loss, and
        /// restores Playing.
        /// </summary>
        IEnumerator IEcheckNoMove ()
		{
			// Cleared first, so every exit below, including the early yield breaks, lets
			// chekNoMove start a new sequence.
			owariCheck = false;
			// A running swap, a stopped drop, an active drop or CheckTenki returning true ends the
			// step without finishing the turn.
			if (isRun || StopDrop || pieceDropRunning || CheckTenki()) {
                Debug.Log("Break ");
				yield break;
			}


            // The unlimited hooks run before any position repair, so they see the board as the
            // drop left it.
            callUnlimitedEndOfTurn();
            // ここで全体的なピースの位置を確かめてずれてたらBugってことで帰る
            bool pieceBugCheck = false;
            // A droppable piece whose Position differs from LastPos is written back into the map
            // at LastPos, with index LastPos.x * Width + LastPos.y.
            for (int i = 0; i < pieceMap.Length; i++)
            {
                Piece piece = pieceMap[i];
                if (piece && piece.drop)
                {
                    if (piece.Position != piece.LastPos)
                    {
                        Debug.LogError("piece BUGGED :" + piece.Position + " - " + piece.LastPos);
                        int pos = (int)piece.LastPos.x * Width + (int)piece.LastPos.y;
                        piece.RemoveFromList();
                        PieceMap[pos] = piece;
                        piece.Position = piece.LastPos;
                        pieceBugCheck = true;
                    }
                }
            }
            // Any repair triggers a fresh drop and ends this step; the turn is judged on a later
            // pass.
            if (pieceBugCheck) {
                DropPiece(0.38f);
                yield break;
            }

            // The counters are reset only after the board passed the position check.
            gimSwapTime = 0;
            rakkaTime = 0;
            Debug.Log("EndOfTurn ");

			// A stage already flagged clear needs no further judgement here.
			if (GameManager.action.ClearFlag) {
				yield break;
			}
			// With no moves left, a 0.5 s pause runs before the clear and loss checks.
			if (GameManager.action.MoveCount <= 0) {
				yield return new WaitForSeconds (0.5f);
			}

			Debug.Log ("ターン終了");
			// Stages of type evi skip both the clear judgement and the move-count loss.
			if (StageManager.CurStageType != StageManager.StageType.evi) {
				if (GameManager.action.ClearJudgement ()) {
					yield break;
				}
				// Loss needs all four conditions together: zero moves, timeClockUp at or below
				// zero, a move-type stage, and a state that is not Win.
				if (GameManager.action.MoveCount == 0 && action.timeClockUp <= 0 && 
					StageManager.CurStageType == StageManager.StageType.move &&
					GameManager.curState != GameState.Win) {
					GameManager.action.Lost ();
					yield break;
				}
			}


            // Collects pieces listed in AllPiece whose unique id appears nowhere in pieceMap.
            // Destroyed entries are skipped.
            List<Piece> dummyList = new List<Piece>();
			for (int i = 0; i < AllPiece.Count; i++) {
				if (!AllPiece [i]) {
					continue;
				}
				bool mpcheck = false;
				// This is a linear search of the map for each piece, so the cost is AllPiece.Count
				// × pieceMap.Length.
				for (int j = 0; j < pieceMap.Length; j++) {
                    Piece piece = PieceMap[j];
                    if (piece &&
                        AllPiece[i].GetPieceUniqueId == piece.GetPieceUniqueId)
                    {
						mpcheck = true;
						break;
					}
				}

				if (mpcheck) {
					continue;
				}
				dummyList.Add (AllPiece [i]);
			}

			// PieceBox is emptied before the orphans are deleted.
			PieceBox.Clear ();
			for (int i = 0; i < dummyList.Count; i++) {
                if (!dummyList[i]) {
                    Debug.LogWarning("dummyList fail");
                    continue;
                }

                // An orphan still flying to a target restarts the drop instead. Orphans after it
                // in the list stay alive until a later pass.
                if (dummyList[i].situation == PieceSituation.GoingTarget) {
                    DropPiece(0.3f);
                    yield break;
                }

				// Each remaining orphan is deleted with both flags set.
				dummyList[i].Delete (true, true);
			}

            // 再度ここで全体的なピースの位置を確かめてずれてたらBugってことで帰る
            bool bugPieceCheck = false;
            // Second pass over every cell. Each droppable piece is re-registered at its own cell,
            // its Position and LastPos are snapped to the integer (x, y), its scale is reset and
            // it is set to Ready.
            for (int y = 0; y < Grid.height; y++)
            {
                for (int x = 0; x < Grid.width; x++)
                {
                    Piece piece = PieceMap[x * Grid.width + y];
                    if (piece && piece.drop) {
                        piece.RemoveFromList();
                        PieceMap[x * Grid.width + y] = piece;
                        Vector3 realPos = new Vector3(x, y);
                        // The snap happens whether or not a mismatch is found. bugPieceCheck only
                        // decides whether another drop follows.
                        if (realPos != piece.Position)
                        {
                            bugPieceCheck = true;
                        }
                        piece.LastPos = realPos;
                        piece.Position = realPos;
                        piece.ResetScale(false);
                        piece.situation = PieceSituation.Ready;
                    }
                }
            }
            // A snapped piece means the board moved, so drop again instead of ending the turn.
            if (bugPieceCheck) {
                DropPiece(0.1f);
            } else {
				// Chains of 3 to 14 rotate through four responses. With voiceCount at 0 the motion
				// plays, and at 1, 2 and 3 subVoiceSE plays; after 3 the counter wraps back to 0.
				// A chain of exactly 15 hits neither branch.
				if (GameManager.action.ChainNum > 2 && GameManager.action.ChainNum < 15) {
                    if (voiceCount > 3) { 
                        voiceCount = 0; 
                    } if (voiceCount == 0) { 
                        Live2dController.Instance.MotionChange("chainDouble");
                    } else {
                        AudioManager.PlaySoundEffect(GameManager.action.subVoiceSE[voiceCount], 1f);
                    } voiceCount++;
                } else if (GameManager.action.ChainNum > 15) {
                    // Chains above 15 always use the chainMax motion.
                    Live2dController.Instance.MotionChange("chainMax");
                }

                // Saving and the switch to Playing are skipped when the game has already reached
                // Win, Lose or Skill.
                if (GameManager.curState != GameState.Win &&
                    GameManager.curState != GameState.Lose &&
                    GameManager.curState != GameState.Skill) {
                    TorretroSaveDataSchema.instance.SaveData();
                    GameManager.SetState(GameState.Playing);
                }

                // The chain counters are reset only after the chain feedback above has read
                // ChainNum.
                GameManager.action.ChainNum = 0;
				GameManager.action.MaxChain = 0;

                // Runs at the very end of a settled turn.
                SupportManager.support.CheckSwapableImmidiately();
            }

        }

        /// <summary>
        /// Gets the piece map number.
        /// </summary>
        /// <returns>The piece map number.</returns>
        /// <param name="piece">Piece.</param>
        public static int GetPieceMapNum (Piece piece)
		{
			// Matches by GetPieceUniqueId, not by reference, and returns the first cell index
			// found.
			string uniqueid = piece.GetPieceUniqueId;
			for (int j = 0; j < pieceMap.Length; j++) {
				if (pieceMap [j] && uniqueid == pieceMap [j].GetPieceUniqueId) {
					return j;
				}
			}
			// -99 means the piece is not on the map. Callers must check for it before using the
			// result as an index.
			return -99;
		}

		/// <summary>
		/// Looks up by pieceId, a different field from the unique id used by GetPieceMapNum.
		/// Returns null when nothing matches.
		/// </summary>
		public static Piece GetPiece (string id)
		{
			for (int j = 0; j < pieceMap.Length; j++) {
				if (pieceMap[j] && id == pieceMap [j].pieceId) {
					return pieceMap [j];
				}
			}
			return null;
		}

        /// <summary>
        /// Counts the 81 cells whose piece has State 0.
        /// </summary>
        public static int NormalPieceLeft ()
		{
			int num = 0;
			for (int j = 0; j < 81; j++) {
				var piece = PieceMap [j];
				if (piece && piece.State == 0) { num++; }
			}
			return num;
		}

		/// <summary>
		/// Visits cells row by row: y in the outer loop, x in the inner loop.
		/// </summary>
		public static void callBeginOfTurn ()
		{
			// tenkiEnd is reset before any piece hook runs.
			action.tenkiEnd = false;
			for (int i = 0; i < Grid.height; i++) {
				for (int j = 0; j < Grid.width; j++) {
					if (PieceMap [j * Grid.width + i]) {
						PieceMap [j * Grid.width + i].BeginOfTurn ();
					}
				}
			}
		}

		/// <summary>
		/// Same traversal order as callBeginOfTurn. Empty cells are skipped.
		/// </summary>
		public static void callEndOfTurn ()
		{
			for (int i = 0; i < Grid.height; i++) {
				for (int j = 0; j < Grid.width; j++) {
					if (PieceMap [j * Grid.width + i]) {
						PieceMap [j * Grid.width + i].EndOfTurn ();
					}
				}
			}
		}

        /// <summary>
        /// Run by IEcheckNoMove before its position checks, using the same row-by-row order.
        /// </summary>
        public static void callUnlimitedEndOfTurn()
        {
            for (int i = 0; i < Grid.height; i++)
            {
                for (int j = 0; j < Grid.width; j++)
                {
                    if (PieceMap[j * Grid.width + i])
                    {
                        PieceMap[j * Grid.width + i].UnlimitedEndOfTurn();
                    }
                }
            }
        }

        /// <summary>
        /// Adds the lowest piece kind from num to 5 that is missing from dropPiece. For example,
        /// with keys 1, 2 and 3 present, a call with 1 recurses to 4 and adds it.
        /// </summary>
        void CheckNumberOfUniquePiece (int num)
        {
            // 5種以上指定しない
            if (num > 5) {
                return;
            }

            Debug.LogError("種類増やす！！");
            // rakkaTime is reset at every recursion level, including when all of 1 to 5 are
            // present and nothing is added.
            rakkaTime = 0;
            // The new kind's weight is copied from the first entry of StageManager.PieceDrop.
            var ous = StageManager.PieceDrop;
            if (dropPiece.ContainsKey(num)) {
                CheckNumberOfUniquePiece(num + 1);
            }
            else {
                dropPiece.Add(num, ous[0].probability);
            }
        }

        /// <summary>
        /// Runs only once while ballSearch stays true. It collects the cells holding biliardo_ball
        /// pieces and numbers them in random order.
        /// </summary>
        public void FindBall ()
		{
			if (ballSearch) {
				return;
			}
			ballSearch = true;

			// SetBall writes into this array, which has room for 15 positions.
			BallPosition = new int[15];
			ballcount = 0;
			for (int j = 0; j < 81; j++) {
                Piece piece = PieceMap[j];
                if (piece &&
                    piece.state == PieceState.biliardo_ball)
                {
					SetBall (j);
				}
			}

			RandomizeBall ();
		}

		/// <summary>
		/// Appends a cell index and advances ballcount. FindBall resets ballcount before the scan.
		/// </summary>
		public void SetBall (int number)
		{
			BallPosition [ballcount] = number;
			ballcount++;
		}

		/// <summary>
		/// Each step i takes the ball at BallPosition[ransu[i]], gives it acquisition i + 1 (so 1,
		/// 2, ...), and applies GimmickDamage with null.
		/// </summary>
		public void RandomizeBall ()
		{
			int[] ransu = new int[ballcount];
			ransu = RandomManager.GetRandom (ballcount);
			for (int i = 0; i < ballcount; i++) {
				Piece piece = PieceMap [BallPosition [ransu [i]]];
				piece.acquisition = i + 1;
				piece.GimmickDamage (null);
			}
		}

		public void FindSwitch ()
		{
			// Asks GetRandomPiece for one numSwitch piece. Nothing happens if it returns none.
			List <Piece> piecelist = GetRandomPiece (PieceState.numSwitch, 1, false, 6);
			if (piecelist.Count > 0 && piecelist [0]) {
				piecelist [0].theOne.AnimCallFunc (77);
			}
		}

		public void OilGenerate (Vector3 pos, int id)
		{
			List<Piece> pieces = GetNearClassAll(pos, PieceClass.UsualPiece, true);
			// A null result from GetNearClassAll, or no Ready piece in an eligible state, leaves
			// the board unchanged.
			if (pieces != null)
			{
				// Tries the near pieces in random order and converts the first Ready piece whose
				// state is normal, evi or dyna.
				int[] ransu = RandomManager.GetRandom(pieces.Count);
				for (int i = 0; i < pieces.Count; i++)
				{
					int j = ransu[i];
					if (pieces[j] != null && 	
						pieces[j].situation == PieceSituation.Ready )
					{
						if (pieces[j].State == PieceState.normal || 
							pieces[j].State == PieceState.eviPiece ||
							pieces[j].State == PieceState.dynaPiece)
						{
							// The converted piece keeps its current Position; only its data
							// changes to that of id.
							pieces[j].ChooseClass(pieces[j].Position, PieceDataManager.GetPieceData(id));
							return;
						}

					}
				}
			}
		}

        //Waterから出現させるよ
        public static void WaterSpawnCheck () 
		{
			// With both present, Random.Range(0, 101) gives 0 to 100, and values 61 to 100 (40 of
			// 101) set WaterOrDoro true.
			if (WaterAru == true && DoroAru == true) {
				int a = UnityEngine.Random.Range (0, 100 + 1);
				if (a > 60) {
					WaterOrDoro = true;
				} else {
					WaterOrDoro = false;
				} 
			} else if (WaterAru == true) {
				// With only one kind present the choice is fixed. With neither, WaterOrDoro keeps
				// its previous value.
				WaterOrDoro = false;
			} else if (DoroAru == true) {
				WaterOrDoro = true;
			} 
		}

		/// <summary>
		/// Type 0 spawns Donuts unless a mushiba piece is on the board, in which case Black is
		/// spawned instead. Types 1, 2 and 3 map to Clock, Evi and Black; any other type spawns
		/// nothing.
		/// </summary>
		public void GenerateMarco (Vector3 localPos, Quaternion localRot, int type, int count = 1)
		{
			// The early return keeps type 0 from spawning both Black and Donuts.
			if (type == 0) {
				for (int i = 0; i < 81; i++) {
					Piece piece = PieceMap [i];
					if (piece && piece.state == PieceState.mushiba) {
						StartCoroutine (GenerateType (Black, localPos, localRot, count));
						return;
					}
				}
			}

			if (type == 0) {
				StartCoroutine (GenerateType (Donuts, localPos, localRot, count));
			}
			if (type == 1) {
				StartCoroutine (GenerateType (Clock, localPos, localRot, count));
			}
			if (type == 2) {
				StartCoroutine (GenerateType (Evi, localPos, localRot, count));
			}
			if (type == 3) {
				StartCoroutine (GenerateType (Black, localPos, localRot, count));
			}
		}

		/// <summary>
		/// Spawns count copies 0.1 s apart. A count of 0 or less spawns nothing.
		/// </summary>
		IEnumerator GenerateType (GameObject Thing, Vector3 localPos, Quaternion localRot, int count)
		{
			for (int i = 0; count > i; i++) {
				GameObject obj = (GameObject)Instantiate (Thing, localPos, localRot);
				// Parenting happens after Instantiate, so the next line sets localPos again, this
				// time relative to the piece parent.
				obj.transform.SetParent (GridManager.create.GetPieceParent);
				obj.transform.localPosition = localPos;
				yield return new WaitForSeconds (0.1f);
			}
		}

		/// <summary>
		/// 壁があるかどうか
		/// </summary>
		/// <returns><c>true</c>, if check was walled, <c>false</c> otherwise.</returns>
		/// <param name="pointer">Pointer.</param>
		/// <param name="selected">Selected.</param>
		public bool WallCheck (GameObject pointer, GameObject selected)
		{
			// Returns true when a wall on either piece's cell faces the other piece. Types 1 to 4
			// face larger x, larger y, smaller x and smaller y. Both objects must carry a Piece
			// component.
			Piece pointer_piece = pointer.GetComponent<Piece> ();
			Piece select_piece = selected.GetComponent<Piece> ();
			FixGimmick po = GimmickManager.fixGimmicks [(int)pointer_piece.Position.x * Grid.width + (int)pointer_piece.Position.y];
			FixGimmick se = GimmickManager.fixGimmicks [(int)select_piece.Position.x * Grid.width + (int)select_piece.Position.y];
			int poc = po.Type;
			int sec = se.Type;
			int a = (int)pointer_piece.Position.x;
			int b = (int)pointer_piece.Position.y;
			int c = (int)select_piece.Position.x;
			int d = (int)select_piece.Position.y;
			// Example: a pointer at (4,4) with a Type 2 wall and a selection at (4,5) gives b < d,
			// so the swap is walled.
			if (po.state == GimmickManager.FixGimmickState.wall) {
				if (poc == 1 && a != c && a < c) {
					return true;
				} else if (poc == 2 && b != d && b < d) {
					return true;
				} else if (poc == 3 && a != c && a > c) {
					return true;
				} else if (poc == 4 && b != d && b > d) {
					return true;
				}
			}
			// The selected cell is checked the same way with the roles reversed, so a wall on
			// either side blocks.
			if (se.state == GimmickManager.FixGimmickState.wall) {
				if (sec == 1 && c != a && c < a) {
					return true;
				} else if (sec == 2 && d != b && d < b) {
					return true;
				} else if (sec == 3 && c != a && c > a) {
					return true;
				} else if (sec == 4 && d != b && d > b) {
					return true;
				}
			}
			// Non-wall gimmicks and walls facing away both end here.
			return false;
		}

		/// <summary>
		/// Like the overload above, this one only counts Type when the cell is in the wall state.
		/// </summary>
		public bool WallCheck (Vector3 p, Vector3 s)
		{
			// Takes board positions directly and truncates them with an int cast. For the same two
			// cells it gives the same result as the GameObject overload.
			FixGimmick po = GimmickManager.fixGimmicks [(int)p.x * Grid.width + (int)p.y];
			FixGimmick se = GimmickManager.fixGimmicks [(int)s.x * Grid.width + (int)s.y];
			int poc = po.state == GimmickManager.FixGimmickState.wall ? po.Type : 0;
			int sec = se.state == GimmickManager.FixGimmickState.wall ? se.Type : 0;
			int a = (int)p.x;
			int b = (int)p.y;
			int c = (int)s.x;
			int d = (int)s.y;
			// The checks alternate pointer and selected per Type. Since every test is ORed, the
			// order does not change the result.
			if (poc == 1 && a != c && a < c) {
				return true;
			}
			if (sec == 1 && c != a && c < a) {
				return true;
			}
			if (poc == 2 && b != d && b < d) {
				return true;
			}
			if (sec == 2 && d != b && d < b) {
				return true;
			}
			if (poc == 3 && a != c && a > c) {
				return true;
			}
			if (sec == 3 && c != a && c > a) {
				return true;
			}
			if (poc == 4 && b != d && b > d) {
				return true;
			}
			if (sec == 4 && d != b && d > b) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// tim delays the start; the drop itself is always called with 0.4.
		/// </summary>
		public void StartWaitAndDrop (float tim)
		{
			StartCoroutine (WaitAndDrop (tim));
		}

		IEnumerator WaitAndDrop (float tim)
		{
			yield return new WaitForSeconds (tim);
            DropPiece(0.4f);
		}

		/// <summary>
		/// ギミックを減らす。
		/// </summary>
		/// <param name="piece">Piece.</param>
		void DestroyFixGimmick (Piece piece)
		{
			// Rainbow pieces never damage the fixed gimmick under them.
			if (piece.powerType != PowerType.rainbow) {
				int num;
				FixGimmick fixg;
				num = (int)piece.Position.x * Grid.Width + (int)piece.Position.y;
				fixg = GimmickManager.fixGimmicks [num];
                // A pieceBoard is only damaged by a piece whose Type matches its Type, while a
                // plain board is damaged by any non-rainbow piece.
                if (fixg.state == GimmickManager.FixGimmickState.pieceBoard && fixg.Type == (int)piece.Type)
                {
                    fixg.PowerDamage();
                }
                else if (fixg.state == GimmickManager.FixGimmickState.board) {
                    fixg.PowerDamage();
                }
			}
		}

		//合体・・・注意してシステム作りましょう・・・
		public void PieceProcess (List<Piece> pieceList, Piece pieceObj)
		{
			// Single-piece form: the list is handed to listProcess with no second object and with
			// pieceObj's Type.
			listProcess (pieceList, pieceObj.gameObject, null, pieceObj.Type);
			return;
		}

        /// <summary>
        /// Resolves a swap of two pieces with their matched lists. The first branch whose power
        /// pair matches wins, so rainbow with a plain piece is tested before the power
        /// combinations, and a plain pair falls to the final list handling.
        /// </summary>
        void pieceProcess(List<Piece> firstPieceList, List<Piece> secondPieceList, GameObject firstPieceObj, GameObject secondPieceObj) {
            int first_piece_count = firstPieceList.Count;
            int second_piece_count = secondPieceList.Count;
            Piece first_piece = firstPieceObj.GetComponent<Piece>();
            Piece second_piece = secondPieceObj.GetComponent<Piece>();

            //レインボーと他のもの
            if (first_piece.powerType == PowerType.rainbow &&
                second_piece.powerType == PowerType.none)
            {
                // The plain piece's type is read before listProcess runs, and that value is what
                // the rainbow power uses. Its list is only processed when it holds 3 or more
                // pieces.
                PieceType type = second_piece.Type;
                if (second_piece_count > 2)
                {
                    listProcess(secondPieceList, firstPieceObj, secondPieceObj, second_piece.Type);
                }
                // The rainbow is marked Exploding before Destory, and the power fires at the plain
                // piece's LastPos.
                first_piece.situation = PieceSituation.Exploding;
                first_piece.Destory(rainbow: true);
                PowerProcess(PowerType.rainbow, second_piece.LastPos, type);
            }
            else if (first_piece.powerType == PowerType.none &&
                    second_piece.powerType == PowerType.rainbow)
            {
                // Mirror of the branch above, with the rainbow in the second slot.
                PieceType type = first_piece.Type;
                if (first_piece_count > 2)
                {
                    listProcess(firstPieceList, secondPieceObj, firstPieceObj, first_piece.Type);
                }
                second_piece.situation = PieceSituation.Exploding;
                second_piece.Destory(rainbow: true);
                PowerProcess(PowerType.rainbow, first_piece.LastPos, type);
            }
            //爆弾
            else if (first_piece.powerType == PowerType.initiatingBomb &&
                    second_piece.powerType == PowerType.initiatingBomb)
            {
                // Two bombs: the second is deleted and only the first is destroyed, with its four
                // flags.
                second_piece.Delete();
                first_piece.Destory(true, false, true, false);
            }
            //矢印×矢印
            else if ((first_piece.powerType == PowerType.arrowHorizontal ||
                    first_piece.powerType == PowerType.arrowVertical) &&
                    (second_piece.powerType == PowerType.arrowHorizontal ||
                    second_piece.powerType == PowerType.arrowVertical))
            {
                // Any two arrows fire both a horizontal and a vertical arrow from the first
                // piece's LastPos, whichever directions were swapped.
                second_piece.Destory(rainbow: true);
                first_piece.Destory(rainbow: true);
                PowerProcess(PowerType.arrowHorizontal, first_piece.LastPos, first_piece.Type);
                PowerProcess(PowerType.arrowVertical, first_piece.LastPos, first_piece.Type);
            }
            //爆弾×矢印
            else if ((first_piece.powerType == PowerType.initiatingBomb &&
                    (second_piece.powerType == PowerType.arrowVertical ||
                    second_piece.powerType == PowerType.arrowHorizontal)) ||
                    (second_piece.powerType == PowerType.initiatingBomb &&
                    (first_piece.powerType == PowerType.arrowVertical ||
                    first_piece.powerType == PowerType.arrowHorizontal)))
            {
                second_piece.Destory(rainbow: true);
                first_piece.Destory(rainbow: true);
                // Bomb and arrow in either order fire arrow_bomb at the first piece's position
                // with the first piece's type.
                PowerProcess(PowerType.arrow_bomb, first_piece.LastPos, first_piece.Type);
            }
            //レインボー×矢印
            else if ((first_piece.powerType == PowerType.rainbow &&
                    (second_piece.powerType == PowerType.arrowHorizontal ||
                    second_piece.powerType == PowerType.arrowVertical)) ||
                    (second_piece.powerType == PowerType.rainbow &&
                    (first_piece.powerType == PowerType.arrowHorizontal ||
                    first_piece.powerType == PowerType.arrowVertical)))
            {
                first_piece.situation = PieceSituation.Exploding;
                second_piece.situation = PieceSituation.Exploding;
                // pt becomes the type of the non-rainbow arrow. Only the rainbow is destroyed
                // here, and the arrow is left to the rainbow_arrow power.
                PieceType pt = PieceType.none;
                if (first_piece.powerType == PowerType.rainbow)
                {
                    pt = second_piece.Type;
                    first_piece.Destory(rainbow: true);
                }
                if (second_piece.powerType == PowerType.rainbow)
                {
                    pt = first_piece.Type;
                    second_piece.Destory(rainbow: true);
                }
                // The power always starts at the first piece's LastPos, whichever piece was the
                // rainbow.
                PowerProcess(PowerType.rainbow_arrow, first_piece.LastPos, pt);
            }
            //レインボー×爆弾
            else if ((first_piece.powerType == PowerType.rainbow &&
                    second_piece.powerType == PowerType.initiatingBomb) ||
                    (first_piece.powerType == PowerType.initiatingBomb &&
                    second_piece.powerType == PowerType.rainbow))
            {
                first_piece.situation = PieceSituation.Exploding;
                second_piece.situation = PieceSituation.Exploding;
                // The bomb is destroyed with explosion and the rainbow with rainbow. The power
                // fires at the bomb's LastPos using the bomb's type.
                if (second_piece.powerType == PowerType.rainbow)
                {
                    first_piece.Destory(explosion: true);
                    second_piece.Destory(rainbow: true);
                    PowerProcess(PowerType.rainbow_bomb, first_piece.LastPos, first_piece.Type);
                }
                else
                {
                    first_piece.Destory(rainbow: true);
                    second_piece.Destory(explosion: true);
                    PowerProcess(PowerType.rainbow_bomb, second_piece.LastPos, second_piece.Type);
                }
            }
            //レインボー
            else if (first_piece.powerType == PowerType.rainbow &&
                    second_piece.powerType == PowerType.rainbow ||
                    second_piece.powerType == PowerType.rainbow &&
                    first_piece.powerType == PowerType.rainbow)
            {
                // Both are marked Exploding but neither is destroyed here. rainbow_rainbow uses
                // the second piece's type.
                first_piece.situation = PieceSituation.Exploding;
                second_piece.situation = PieceSituation.Exploding;
                PowerProcess(PowerType.rainbow_rainbow, first_piece.LastPos, second_piece.Type);
            }
            else
            {
                // Plain swap: each side is processed only when its list holds 3 or more pieces,
                // and the other object is passed as the first object argument.
                if (first_piece_count > 2)
                {
                    listProcess(firstPieceList, secondPieceObj, firstPieceObj, first_piece.Type);
                }
                if (second_piece_count > 2)
                {
                    listProcess(secondPieceList, firstPieceObj, secondPieceObj, second_piece.Type);
                }
            }
        }
    }
}
