/*
 * Turns matched groups into power pieces, fires bomb, arrow and rainbow powers and their pairings
 * across the board, and runs the stage weather. instancePowerPiece picks the power a match
 * creates, and PowerProcess dispatches a power to the blast, sweep and rainbow routines. Each hit
 * cell then goes through powerPieceActionProcess or startArrowDestroy into pieceDestoryProcess.
 * Cells are addressed as x * width + y in pieceMap and GimmickManager.fixGimmicks. The longer
 * coroutines hold StopDrop while running and call DropPiece at the end, and hit rainbows are
 * flagged Exploding so overlapping effects trigger each one once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using GameScene.Object;

namespace GameScene.Manager
{
	public partial class PieceManager : GameScene.Object.Grid
	{
		/// <summary>
		/// Chooses the power a match creates at pos from the matched pieces' LastPos. For example,
		/// four pieces all with LastPos.x equal to pos.x give arrowHorizontal. Five in one line
		/// give rainbow. An L of three by three gives initiatingBomb.
		/// </summary>
		private PowerType instancePowerPiece(List<Piece> pieces, Vector2 pos)
		{
			// horizonPieceCount counts pieces sharing pos's x and virticalPieceCount those sharing
			// its y, so pos itself is counted when it is in the list.
			int horizonPieceCount = 0;
			int virticalPieceCount = 0;
			//做出した縦横のピースの数を計算。
			foreach (Piece piece in pieces)
			{
				if (!piece)
				{
					continue;
				}
				if (piece.LastPos.x == pos.x)
				{
					//作った言うピースと同じ横軸の奴があったら
					horizonPieceCount++;
				}
				if (piece.LastPos.y == pos.y)
				{
					virticalPieceCount++;
				}
			}


			// For big groups the line test is rerun around every member, not just pos. A group of
			// seven with a five-long line through any piece becomes rainbow, and any other group
			// of seven or more becomes a bomb.
			if (pieces.Count >= 7)
			{
				foreach (Piece piece in pieces)
				{
					if (!piece)
					{
						continue;
					}
					int horizon = 0;
					int vertical = 0;
					Piece targetPiece = piece;
					foreach (Piece nextPiece in pieces)
					{
						if (nextPiece.LastPos.x == targetPiece.LastPos.x)
						{
							//作った言うピースと同じ横軸の奴があったら
							horizon++;
						}
						if (nextPiece.LastPos.y == targetPiece.LastPos.y)
						{
							vertical++;
						}
					}
					if (horizon >= 5 || vertical >= 5)
					{
						return PowerType.rainbow;
					}
				}
				return PowerType.initiatingBomb;
			}
			else
			{

				// With six or fewer pieces, an arrow needs exactly four pieces all in one line
				// through pos. Six pieces whose line through pos holds four still fall through to
				// initiatingBomb.
				if (horizonPieceCount >= 5 || virticalPieceCount >= 5)
				{
					//5つ以上だったら虹
					return PowerType.rainbow;
				}
				else if (pieces != null)
				{
					if (horizonPieceCount == 4 && pieces.Count == 4)
					{
						return PowerType.arrowHorizontal;
					}
					else if (virticalPieceCount == 4 && pieces.Count == 4)
					{
						return PowerType.arrowVertical;
					}
				}
			}
			return PowerType.initiatingBomb;
		}

		/// <summary>
		/// Single powers and pair combinations both enter here. special widens both bombs, and for
		/// rainbow it is passed on together with local.
		/// </summary>
		public void PowerProcess(PowerType power, Vector2 pos, PieceType type,bool special=false,Piece local=null)
		{
			// Casting truncates, so positions are expected to be whole cell coordinates.
			int posX = (int)pos.x;
			int posY = (int)pos.y;
			switch (power)
			{
				case PowerType.initiatingBomb:
					initiatingBoom(posX, posY, type, special, 0.70f);
					break;
				case PowerType.exprosionBomb:
					selectFinishBoom(posX, posY, type,special);
					break;
				case PowerType.arrowVertical:
					destroyCollumn(posX, posY, type);
					break;
				case PowerType.arrowHorizontal:
					destoryRaw(posX, posY, type);
					break;
				case PowerType.rainbow:
					StartCoroutine(rainbowDestroyType(type,pos,special,local));
					break;

				case PowerType.arrow_bomb://矢印に爆弾
					StartCoroutine(arrowAndBoom(posX, posY, type));
					break;

				case PowerType.rainbow_arrow:
					StartCoroutine(rainbowAndArrow(type, pos));
					break;

				case PowerType.rainbow_bomb:
					StartCoroutine(rainbowAndBomb(type, pos));
					break;

				case PowerType.rainbow_rainbow:
					//全消し
					StartCoroutine(rainbowAndRainbow(type, pos));
					break;
			}
		}

		/// <summary>
		/// Clears the square around the centre, excluding the centre itself, and drops pieces after
		/// dropTime.
		/// </summary>
		private void initiatingBoom(int posX, int posY, PieceType type,bool special = false,float dropTime=0.7f)
		{
			DropPiece(dropTime);
			AudioManager.PlaySoundEffect(AudioManager.GameSe.bombUse1);
			action.InstantiateParticle(new Vector2(posX, posY), 8, -5);
			// range 1 covers 3x3 minus the centre, which is 8 cells. special gives range 2,
			// covering 5x5 minus the centre, which is 24 cells. Cells off the board are skipped
			// here.
			int range = 1;
			if (special)
			{
				range = 2;
				action.InstantiateParticle(new Vector2(posX, posY), 69, -5);
			}
			else
			{
				action.InstantiateParticle(new Vector2(posX, posY), 8, -5);
			}
			for (int x = posX - range; x <= posX + range; x++)
			{
				for (int y = posY - range; y <= posY + range; y++)
				{
					if (x == posX && y == posY)
					{
						continue;
					}
					if (x >= 0 && x < width && y >= 0 && y < height)
					{
						powerPieceActionProcess(x, y, type);
					}
				}
			}
		}

		private void selectFinishBoom(int posX,int posY,PieceType type,bool special)
		{
			if (special)
			{
				finishSpecialBoom(posX,posY,type);
			}
			else
			{
				finishBoom(posX,posY,type);
			}
		}

		/// <summary>
		/// Keeping only offsets with |x*y| of 1 or less inside -2..2 leaves a diamond of Manhattan
		/// radius 2. (2,0) and (1,1) stay and (2,1) goes, giving 12 cells around the centre.
		/// </summary>
		private void finishBoom(int posX, int posY, PieceType type)
		{
			DropPiece(0.38f);
			AudioManager.PlaySoundEffect(AudioManager.GameSe.bombUse1);
			action.InstantiateParticle(new Vector2(posX, posY), 8, -5);
			for (int x = -2; x < 3; x++)
			{
				for (int y = -2; y < 3; y++)
				{
					if (x * y >= 2 || x * y <= -2)
					{
						continue;
					}
					if (x == 0 && y == 0)
					{
						continue;
					}
					// There is no bounds check here. Off-board cells reach
					// powerPieceActionProcess, which drops and returns for each of them.
					powerPieceActionProcess(posX+x, posY + y, type);
				}
			}
		}
		/// <summary>
		/// Same idea with |x*y| of 2 or less inside -3..3. (1,2) stays while (2,2) and (1,3) go,
		/// giving a diamond of Manhattan radius 3 with 24 cells.
		/// </summary>
		private void finishSpecialBoom(int posX, int posY, PieceType type)
		{
			DropPiece(0.38f);
			AudioManager.PlaySoundEffect(AudioManager.GameSe.bombUse1);
			action.InstantiateParticle(new Vector2(posX, posY), 69, -5);
			for (int x = -3; x < 4; x++)
			{
				for (int y = -3; y < 4; y++)
				{
					if (x * y >= 3 || x * y <= -3)
					{
						continue;
					}
					if (x == 0 && y == 0)
					{
						continue;
					}
					powerPieceActionProcess(posX + x, posY + y, type);
				}
			}
		}

		/// <summary>
		/// Row sweep to the left and right of (x, y). The sound is also played inside
		/// ArrowListProcessInt.
		/// </summary>
		private void destoryRaw(int x, int y, PieceType type)
		{
			DropPiece(0.38f);
			AudioManager.PlaySoundEffect(AudioManager.GameSe.yajirushiUse);
			ArrowListProcessInt(new Vector2(x, y), false, type);

		}

		/// <summary>
		/// Column sweep above and below (x, y). Its sound comes only from ArrowListProcessInt.
		/// </summary>
		private void destroyCollumn(int x, int y, PieceType type)
		{
			DropPiece(0.38f);
			ArrowListProcessInt(new Vector2(x, y), true, type);
		}

		/// <summary>
		/// Gathers the cell indices on both sides of pos, nearest first. For rows, bot holds the
		/// left side and top the right side.
		/// </summary>
		private void ArrowListProcessInt(Vector2 pos,bool collumn,PieceType type)
		{
			List<int> top = new List<int>();
			List<int> bot = new List<int>();
			AudioManager.PlaySoundEffect(AudioManager.GameSe.yajirushiUse);
			if (collumn)
			{
				action.InstantiateParticle(pos, 1, -5);
				top	= getTopInt(pos);
				bot = getBotInt(pos);
			}
			else
			{
				action.InstantiateParticle(pos, 216, -5);
				bot = getLeftInt(pos);
				top	= getRightInt(pos);
			}
			// The two halves run as parallel coroutines, so both sides clear outward from pos at
			// the same time.
			if (top.Count + bot.Count > 0)
			{
				StopCoroutine("startArrowDestroy");
				StartCoroutine(startArrowDestroy(top, type));
				StartCoroutine(startArrowDestroy(bot, type));
			}
		}

		/// <summary>
		/// Walks the given indices in order, destroying one piece per step with short delays so the
		/// sweep animates outward. Pieces are read when the sweep reaches them, not when the list
		/// was built.
		/// </summary>
		IEnumerator startArrowDestroy(List<int> pieceList,PieceType type)
		{
			foreach (int num in pieceList)
			{
				Piece targetPiece = pieceMap[num];
				if (!targetPiece)
					continue;
				FixGimmick targetFixGimmick = GimmickManager.fixGimmicks[num];
				// Any cube state takes the hit and ends this sweep, so cells past it on this side
				// stay untouched.
				if (targetPiece.state == PieceState.cube ||
					targetPiece.state == PieceState.starCube ||
					targetPiece.state == PieceState.donutCube ||
					targetPiece.state == PieceState.eviCube ||
					targetPiece.state == PieceState.timeCube)
				{
					pieceDestoryProcess(targetPiece, PieceState.arrowHorizontal);
					break;
				}

				if (targetPiece != null && targetPiece.powerType != PowerType.rainbow)
				{
					pieceDestoryProcess(targetPiece, PieceState.arrowHorizontal);
					yield return new WaitForSeconds(0.04f);
				}
				else if (targetPiece != null && targetPiece.powerType == PowerType.rainbow && targetPiece.situation != PieceSituation.Exploding)
				{
					// Flagging before chaining keeps a rainbow hit by several sweeps from starting
					// more than one colour clear. The chain uses the sweep's type, not the
					// rainbow's own.
					targetPiece.situation = PieceSituation.Exploding;
					StartCoroutine(rainbowDestroyType(type,targetPiece.Position));
					pieceDestoryProcess(targetPiece, PieceState.arrowHorizontal);
					yield return new WaitForSeconds(0.04f);
				}
				else
				{
					// Rainbows already exploding are skipped with a shorter delay.
					yield return new WaitForSeconds(0.02f);
				}
			}
			// Reached after a full pass or after stopping at a cube.
			DropPiece(0.38f);
		}

		/// <summary>
		/// Arrow plus bomb: a normal 3x3 blast, then three rows and three columns through the 3x3
		/// are swept outward, rows first and columns 0.3 s later.
		/// </summary>
		IEnumerator arrowAndBoom(int posX, int posY,PieceType type)
		{
			StopDrop = true; ;
			initiatingBoom(posX, posY,type);
			action.InstantiateParticle(new Vector2(posX, posY), 57, -5);
		List<int> collumnTopPieceList1 = new List<int>();
		List<int> collumnTopPieceList2 = new List<int>();
		List<int> collumnTopPieceList3 = new List<int>();
		List<int> collumnBotPieceList1 = new List<int>();
		List<int> collumnBotPieceList2 = new List<int>();
		List<int> collumnBotPieceList3 = new List<int>();
		List<int> rowLeftPieceList1 = new List<int>();
		List<int> rowLeftPieceList2 = new List<int>();
		List<int> rowLeftPieceList3 = new List<int>();
		List<int> rowRightPieceList1 = new List<int>();
		List<int> rowRightPieceList2 = new List<int>();
		List<int> rowRightPieceList3 = new List<int>();
			// Each list starts at an edge cell of the 3x3, and the get helpers skip their anchor
			// cell. The sweeps therefore begin two cells from the centre, just outside the blast.
			// An anchor off the board, as at posX 0, yields an empty list.
			collumnTopPieceList1	= getTopInt(new Vector2(posX - 1, posY + 1));
			collumnTopPieceList2	= getTopInt(new Vector2(posX - 0, posY + 1));
			collumnTopPieceList3	= getTopInt(new Vector2(posX + 1, posY + 1));
			collumnBotPieceList1	= getBotInt(new Vector2(posX - 1, posY - 1));
			collumnBotPieceList2	= getBotInt(new Vector2(posX - 0, posY - 1));
			collumnBotPieceList3	= getBotInt(new Vector2(posX + 1, posY - 1));
			rowLeftPieceList1		= getLeftInt(new Vector2(posX - 1, posY + 1));
			rowLeftPieceList2		= getLeftInt(new Vector2(posX - 1, posY - 0));
			rowLeftPieceList3		= getLeftInt(new Vector2(posX - 1, posY - 1));
			rowRightPieceList1		= getRightInt(new Vector2(posX + 1, posY + 1));
			rowRightPieceList2		= getRightInt(new Vector2(posX + 1, posY - 0));
			rowRightPieceList3		= getRightInt(new Vector2(posX + 1, posY - 1));
			// Indices are taken before this wait, so the sweep lines stay fixed to the original
			// centre even if pieces move.
			yield return new WaitForSeconds(0.5f);
			AudioManager.PlaySoundEffect(AudioManager.GameSe.yajirushiBomb);
			action.InstantiateParticle(new Vector2(posX, posY), 51, -5);
			StartCoroutine(startArrowDestroy(rowLeftPieceList1,type));
			StartCoroutine(startArrowDestroy(rowLeftPieceList2, type));
			StartCoroutine(startArrowDestroy(rowLeftPieceList3, type));
			StartCoroutine(startArrowDestroy(rowRightPieceList1, type));
			StartCoroutine(startArrowDestroy(rowRightPieceList2, type));
			StartCoroutine(startArrowDestroy(rowRightPieceList3, type));
			yield return new WaitForSeconds(0.3f);
			AudioManager.PlaySoundEffect(AudioManager.GameSe.yajirushiBomb);
			action.InstantiateParticle(new Vector2(posX, posY), 52, -5);
			StartCoroutine(startArrowDestroy(collumnTopPieceList1, type));
			StartCoroutine(startArrowDestroy(collumnTopPieceList2, type));
			StartCoroutine(startArrowDestroy(collumnTopPieceList3, type));
			StartCoroutine(startArrowDestroy(collumnBotPieceList1, type));
			StartCoroutine(startArrowDestroy(collumnBotPieceList2, type));
			StartCoroutine(startArrowDestroy(collumnBotPieceList3, type));
			// Waiting a frame after starting the column sweeps lets them begin before StopDrop is
			// lifted and a drop is requested.
			yield return new WaitForEndOfFrame();
			StopDrop = false; ;
			DropPiece(0.38f);
		}

		//先にあるピースのみを取得
		private List<Piece> getTop(Vector2 pos)
		{
			// Returns the pieces above pos in its column, nearest first, excluding pos. The list
			// is empty when pos is off the board, because the bounds test applies to pos rather
			// than j.
			List<Piece> list = new List<Piece>();
			for (int j = (int)pos.y + 1; j < height; j++)
			{
				if ((int)pos.x >= 0 && (int)pos.y >= 0 && (int)pos.y < Height && (int)pos.x < Width)
				{
					Piece test = PieceMap[(int)pos.x * width + j];
					if (j != pos.y)
						list.Add(test);
				}
			}
			return list;
		}

		/// <summary>
		/// Index version of getTop, returning x * width + j for j from pos.y + 1 up to height - 1.
		/// For pos (2,5) with width and height 8 it gives 22, 23.
		/// </summary>
		private List<int> getTopInt(Vector2 pos)
		{
			List<int> list = new List<int>();
			for (int j = (int)pos.y + 1; j < height; j++)
			{
				if ((int)pos.x >= 0 && (int)pos.y >= 0 && (int)pos.y < Height && (int)pos.x < Width)
				{
					int _posNum = (int)pos.x * width + j;
					Piece test = pieceMap[_posNum];
					if (j != pos.y)
						list.Add(_posNum);
				}
			}
			return list;
		}

		//先にあるピースのみを取得
		private List<Piece> getBot(Vector2 pos)
		{
			// Cells below pos, ordered from pos.y - 1 down to 0.
			List<Piece> list = new List<Piece>();
			for (int j = (int)pos.y - 1; j >= 0; j--)
			{
				if ((int)pos.x >= 0 && (int)pos.y >= 0 && (int)pos.y < Height && (int)pos.x < Width)
				{
					Piece test = PieceMap[(int)pos.x * width + j];
					if (j != pos.y)
						list.Add(test);
				}
			}
			return list;
		}

		private List<int> getBotInt(Vector2 pos)
		{
			List<int> list = new List<int>();
			for (int j = (int)pos.y - 1; j >= 0; j--)
			{
				if ((int)pos.x >= 0 && (int)pos.y >= 0 && (int)pos.y < Height && (int)pos.x < Width)
				{
					int _posNum = (int)pos.x * width + j;
					Piece test = pieceMap[_posNum];
					if (j != pos.y)
						list.Add(_posNum);
				}
			}
			return list;
		}

		//先にあるピースのみを取得
		private List<Piece> getRight(Vector2 pos)
		{
			// Cells to the right, ordered from pos.x + 1 out to width - 1.
			List<Piece> list = new List<Piece>();
			for (int j = (int)pos.x + 1; j < width; j++)
			{
				if ((int)pos.x >= 0 && (int)pos.y >= 0 && (int)pos.y < Height && (int)pos.x < Width)
				{
					Piece test = PieceMap[j * width + (int)pos.y];
					if (j != pos.x)
						list.Add(test);
				}
			}
			return list;
		}

		private List<int> getRightInt(Vector2 pos)
		{
			List<int> list = new List<int>();
			for (int j = (int)pos.x + 1; j < width; j++)
			{
				if ((int)pos.x >= 0 && (int)pos.y >= 0 && (int)pos.y < Height && (int)pos.x < Width)
				{
					// Here the row is fixed and x varies, so the index is j * width + y.
					int _posNum = j * width + (int)pos.y;
					Piece test = pieceMap[_posNum];
					if (j != pos.x)
						list.Add(_posNum);
				}
			}
			return list;
		}

		//先にあるピースのみを取得
		private List<Piece> getLeft(Vector2 pos)
		{
			// Cells to the left, ordered from pos.x - 1 down to 0.
			List<Piece> list = new List<Piece>();
			for (int j = (int)pos.x - 1; j >= 0; j--)
			{
				if ((int)pos.x >= 0 && (int)pos.y >= 0 && (int)pos.y < Height && (int)pos.x < Width)
				{
					Piece test = PieceMap[j * width + (int)pos.y];
					if (j != pos.x)
						list.Add(test);
				}
			}
			return list;
		}

		private List<int> getLeftInt(Vector2 pos)
		{
			List<int> list = new List<int>();
			for (int j = (int)pos.x - 1; j >= 0; j--)
			{
				if ((int)pos.x >= 0 && (int)pos.y >= 0 && (int)pos.y < Height && (int)pos.x < Width)
				{
					int _posNum = j * width + (int)pos.y;
					Piece test = pieceMap[_posNum];
					if (j != pos.x)
						list.Add(_posNum);
				}
			}
			return list;
		}


		/// <summary>
		/// Clears every piece of one type across the board, one piece per 0.03 s. For example, 12
		/// matches take about 0.36 s, and StopDrop holds drops until it ends.
		/// </summary>
		IEnumerator rainbowDestroyType(PieceType type,Vector3 pos,bool boom=false,Piece local=null)
		{
			action.InstantiateParticle(pos, 66, -5);
			StopDrop = true; ;
			AudioManager.PlaySoundEffect(AudioManager.GameSe.rainbowUse, 1);
			// Scan order is x outer and y inner, so the clear runs column by column.
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					Piece piece = PieceMap[i * width + j];
					if (piece != null)
					{
						// Other rainbows and pieces whose pieceClass is not 0 are left alone, so
						// one rainbow never destroys another through this path.
						if (piece.Type == type && piece.powerType!=PowerType.rainbow && (int)piece.pieceClass == 0)
						{
							pieceDestoryProcess(piece, PieceState.rainbow,true);
							yield return new WaitForSeconds(0.03f);
						}
					}
				}
			}
			StopDrop = false;
			DropPiece(0.38f);
		}

		IEnumerator rainbowAndArrow(PieceType type,Vector3 pos)
		{
			StopDrop = true;
			AudioManager.PlaySoundEffect(AudioManager.GameSe.rainbowUse);
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					Piece piece = PieceMap[i * width + j];
					if (piece != null)
					{
						// First pass: every matching piece becomes an arrow, with a 50/50 pick
						// because Random.Range(0, 2) returns 0 or 1.
						if (piece.Type == type && (int)piece.pieceClass == 0)
						{
							//変化を経由させるのがキモ
							if (UnityEngine.Random.Range(0, 2) == 1)
							{
								piece.ChangeState(PieceState.arrowVertical, type,1);
							}
							else
							{
								piece.ChangeState(PieceState.arrowHorizontal, type, 1);
							}
						}
					}
				}
			}
			yield return new WaitForSeconds(0.3f);


			// Second pass fires every arrow-powered piece on the board, including any that were
			// already there. arrowHorizontal runs a column sweep and arrowVertical a row sweep,
			// and each firing waits 0.17 s.
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					int _posNum = i * width + j;
					Piece piece = PieceMap[_posNum];
					if (piece != null)
					{
						if (piece.powerType == PowerType.arrowHorizontal)
						{
							destroyCollumn(i, j, type);
							piece.Destory(false, false);
							yield return new WaitForSeconds(0.17f);
						}
						else if (piece.powerType == PowerType.arrowVertical)
						{
							destoryRaw(i, j, type);
							piece.Destory(false, false);
							yield return new WaitForSeconds(0.17f);
						}
					}
				}
			}
			
			yield return new WaitForSeconds(0.5f);
			StopDrop = false;
			DropPiece(0.38f);
		}

		/// <summary>
		/// Two colour clears. The given type goes first, then a different random type.
		/// </summary>
		IEnumerator rainbowAndBomb(PieceType type, Vector3 pos)
		{
			int oldType = (int)type;
			int newType = 8;
			StartCoroutine(rainbowDestroyType(type, pos));
			// The second clear starts after a fixed 3 s, not when the first finishes.
			yield return new WaitForSeconds(3);
			// Redraws until the type differs. For example, with PieceLimit 5 and type 2, draws
			// come from 0..4 until one is not 2.
			while (true)
			{
				newType = UnityEngine.Random.Range(0, StageManager.PieceLimit);
				if (oldType != newType)
				{
					break;
				}
			}
			StartCoroutine(rainbowDestroyType((PieceType)newType, pos));
		}

		/// <summary>
		/// Clears every occupied cell on the board, one piece per frame.
		/// </summary>
		IEnumerator rainbowAndRainbow(PieceType type, Vector3 pos)
		{
			StopDrop = true;
			AudioManager.PlaySoundEffect(AudioManager.GameSe.rainbowUse);
			for (int i = 0; i < width; i++)
			{
				for (int j = 0; j < height; j++)
				{
					int _posNum = i * width + j;
					Piece piece = PieceMap[_posNum];
					FixGimmick fixGimmick = GimmickManager.fixGimmicks[_posNum];
					if (piece != null)
					{
						// PuzzleScore is assigned 40 for each occupied cell, not added to.
						GameManager.action.PuzzleScore = 40;
						if (piece.State == PieceState.rainbow)
						{
							// Rainbow pieces are removed directly without pieceDestoryProcess or a
							// frame wait, so they never start their own colour clear.
							action.InstantiateParticle(piece.Position, 66, -5);
							piece.theOne.FixDestroy();
							piece.Delete();

						}
						else
						{
							pieceDestoryProcess(piece, PieceState.rainbow, true);
							yield return null;
						}
					}
				}
			}
			StopDrop = false;
			DropPiece(0.38f);
		}

		/// <summary>
		/// Usual pieces are destroyed, with the third Destory flag false only for rainbow clears.
		/// Gimmicks instead take PowerDamage with the state of the power that hit them, and any
		/// other class is untouched.
		/// </summary>
		private void pieceDestoryProcess(Piece piece,PieceState powerState,bool rainbow=false)
		{
			PieceState temp = piece.State;
			switch (piece.pieceClass)
			{
				case PieceClass.UsualPiece:
					if (rainbow)
					{
						piece.Destory(false,false,false);
					}
					else
					{
						piece.Destory(false, false, true);
					}
					break;
				case PieceClass.Gimmick:
					piece.PowerDamage(powerState);
					break;
			}
		}

		/// <summary>
		/// Applies one bomb hit to a cell. Off-board calls still request a drop and do nothing
		/// else.
		/// </summary>
		private void powerPieceActionProcess(int x, int y, PieceType type)
		{
			if (x < 0 || x >= width || y < 0 || y >= height)
			{
				DropPiece(0.38f);
				return;
			}
			int _posNum = x * width + y;
			Piece piece = PieceMap[_posNum];
			FixGimmick fixGimmick = GimmickManager.fixGimmicks[_posNum];
			//ホテル状態
			if (piece && piece.state == PieceState.hotel_finish)
			{
				// A hotel_finish piece gets SkillDamage and then still goes through the normal hit
				// below.
				piece.SkillDamage();
			}
			if (piece != null && piece.powerType != PowerType.rainbow)
			{
				pieceDestoryProcess(piece, PieceState.bomb);
			}
			else if (piece != null && piece.situation != PieceSituation.Exploding && piece.powerType == PowerType.rainbow)
			{
				// A hit rainbow chains into a clear of the bomb's type. The Exploding flag stops
				// repeat hits from re-triggering it, and already exploding rainbows get no hit at
				// all.
				piece.situation = PieceSituation.Exploding;
				StartCoroutine(rainbowDestroyType(type, piece.Position));
				pieceDestoryProcess(piece, PieceState.bomb, true);
			}
		}

		private void Start()
		{
			// Unity runs Start once, so the weather clips are loaded before any weather can play.
			LoadSECo(tenkiAudioClipFiles);
		}

		/// <summary>
		/// Runs at most once while tenkiEnd stays set. It returns true when the current weather
		/// fires or changes.
		/// </summary>
		public bool CheckTenki()
		{
			if (tenkiEnd)
			{
				//すでに天候を行っている
				return false;
			}
			// The flag is set before the early exits, so even a call that does nothing uses up the
			// roll.
			tenkiEnd = true;
			if (availableTenki.Length <= 0)
			{
				return false;
			}
			// rand is 0..99 and the test is <=, so probability 30 fires on 31 of 100 values.
			// Probability 0 still fires when rand is 0, and a negative value never fires.
			int rand = UnityEngine.Random.Range(0, 100);
			if (rand <= tenkiProbability[tenkiNum] && tenkiProbability[tenkiNum]>=0)
			{
				//天候発動
				TenkiActivate();
				return true;
			}
			// A change needs at least two weather entries. The second roll is compared with
			// changeTenkiProb the same way.
			if (tenkiList.Length <= 1)
			{
				return false;
			}
			rand = UnityEngine.Random.Range(0, 100);
			if (rand <= changeTenkiProb)
			{
				//天候変化
				Debug.LogError("TenkiChange");
				TenkiChange();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Plays the sound for tenkiBuf when one exists, then runs the effect for actualTenki.
		/// </summary>
		public void TenkiActivate()
		{
			if (tenkiSE.Length > tenkiBuf)
			{
				PlaySound("tenki", tenkiAudioClipFiles[tenkiBuf]);
			}
			Debug.LogError("tenki :" + actualTenki);
			switch (actualTenki)
			{
				// normal returns early with a shorter drop. Named effects, and unknown names with
				// no effect, fall through to DropPiece(0.1f).
				case "normal":
					action.DropPiece(0.05f);
					return;
				case "santa":
					Santa();
					break;
				case "frozen_wind":
					FrozenWind();
					break;
				case "blizzard":
					Blizzard();
					break;
				case "snow":
					Snow();
					break;
				case "sun":
					Sun();
					break;
				case "rain":
					Rain();
					break;
				case "sakura":
					Sakura();
					break;
			}
			action.DropPiece(0.1f);
		}

		/// <summary>
		/// Picks a random available weather other than the current one. For example, available
		/// {0,2,3} with tenkiBuf 2 chooses between 0 and 3.
		/// </summary>
		private void TenkiChange()
		{
			List<int> availableList = new List<int>();
			for(int i=0; i < availableTenki.Length; i++)
			{
				if (tenkiBuf != availableTenki[i])
				{
					availableList.Add(availableTenki[i]);
				}
			}
			// When every available entry equals the current weather, it only requests a drop.
			if (availableList.Count > 0)
			{
				int rand = UnityEngine.Random.Range(0, availableList.Count);
				SetTenki(availableList[rand]);
			}
			else
			{
				action.DropPiece(0.1f);
			}
		}

		/// <summary>
		/// Sets and immediately fires weather by tenkiList index.
		/// </summary>
		public void SetTenki(int tenki)
		{
			// tenkiBuf is stored before the range check, so an out-of-range value is still kept in
			// it.
			tenkiBuf = tenki;
			if (tenkiList.Length <= tenki)
			{
				Debug.LogError("Tenki Over Array : " + tenki);
				DropPiece(0.1f);
				return;
			}
			actualTenki = tenkiList[tenki];
			// tenkiNum becomes the position of tenki in availableTenki. With duplicates the last
			// one wins, and if tenki is absent tenkiNum keeps its old value.
			for (int i = 0; i < availableTenki.Length; i++)
			{
				if (tenki == availableTenki[i])
				{
					tenkiNum = i;
				}
			}
			TenkiActivate();
		}

		/// <summary>
		/// Turns a random 1..5 normal pieces into the piece data 252, since Random.Range(1, 6) with
		/// ints excludes 6.
		/// </summary>
		private void Santa()
		{
			int i = UnityEngine.Random.Range(1, 6);
			List<Piece> randomPieceList = new List<Piece>();
			randomPieceList = GetRandomPiece(PieceState.normal, i);
			for (int j = 0; j < randomPieceList.Count; j++)
			{
				action.InstantiateParticle(randomPieceList[j].Position, 47, -5);
				randomPieceList[j].ChooseClass(randomPieceList[j].Position,
					PieceDataManager.GetPieceData(252));
			}
			// Resets to normal so the next activation does not repeat this effect.
			tenkiNum = 0;
			actualTenki = "normal";
		}

		/// <summary>
		/// Converts two normal pieces into type-specific data at 233 plus the piece type, then
		/// converts the water pieces returned for a request of 81 into data 257.
		/// </summary>
		private void FrozenWind()
		{
			action.InstantiateParticle(new Vector3(4, 9), 235, -5f);
			List<Piece> randomPieceList = new List<Piece>();
			randomPieceList = GetRandomPiece(PieceState.normal, 2);
			for (int i = 0; i < randomPieceList.Count; i++)
			{
				action.InstantiateParticle(randomPieceList[i].Position, 47, -5);
				randomPieceList[i].ChooseClass(randomPieceList[i].Position,
					PieceDataManager.GetPieceData(233 + (int)randomPieceList[i].type));
				// The piece sound plays once, on the first converted piece only.
				if (i == 0)
				{
					PlaySound("tenki", tenkiPieceAudio[1]);
				}
			}
			randomPieceList.Clear();
			// The loop handles however many pieces GetRandomPiece returns for this request.
			randomPieceList = GetRandomPiece(PieceState.water, 81);
			for (int i = 0; i < randomPieceList.Count; i++)
			{
				action.InstantiateParticle(randomPieceList[i].Position, 47, -5);
				randomPieceList[i].ChooseClass(randomPieceList[i].Position,
					PieceDataManager.GetPieceData(257));
			}
		}
	}
}
