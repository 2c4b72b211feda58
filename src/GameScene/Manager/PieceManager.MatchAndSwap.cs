/*
 * Handles matched groups of pieces, piece swaps on the board, same-type run scans, random piece
 * rolls, and loading and caching of particle prefabs and animator controllers. A matched list goes
 * through listProcess. Three-piece or fashion_piece matches are destroyed. Larger matches go
 * through reGroup and PiecePower, which pick a host piece, give it a power state and destroy or
 * regroup the rest. All board state lives in the static pieceMap array, indexed x * width + y,
 * which the Piece-based swaps update together with each piece's LastPos before starting the move
 * tween. Particle prefabs are cached in gimParDic, while nullParDic records ids that failed to
 * load so they are not retried; DeleteParticle clears both.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using GameScene.Utility;
using GameScene.Object;
using multi;
using torretroLib;

namespace GameScene.Manager
{
	public partial class PieceManager : Grid
	{
		/// <summary>
		/// Returns false when the match is fully handled or rejected here, and true otherwise.
		/// Whenever the count is not exactly 3, pieceList[0] is read, so the list must not be
		/// empty.
		/// </summary>
		public bool listProcess(List<Piece> pieceList, GameObject firstPieceobj, GameObject secondPieceobj, PieceType type)
		{
			Vector3 pos;
			// The second piece's last cell is preferred when there is one, otherwise the first's.
			// Only x and y are copied, so z is 0. reGroup uses this point as the fallback cell for
			// the power piece.
			if (secondPieceobj != null)
			{
				pos = new Vector3(secondPieceobj.GetComponent<Piece>().LastPos .x, secondPieceobj.GetComponent<Piece>().LastPos .y);
			}
			else
			{
				pos = new Vector3(firstPieceobj.GetComponent<Piece>().LastPos .x, firstPieceobj.GetComponent<Piece>().LastPos .y);
			}

			/// <summary>
			/// 特殊ピースがあったら爆弾かどうf
			/// /// </summary>
			int List_Num = pieceList.Count;
			// Any exploding bomb or none-type piece in the group cancels the whole match. Pieces
			// are only dropped, and the chain counter is not raised.
			foreach (var piece in pieceList)
			{
				if (piece.powerType == PowerType.exprosionBomb)
				{
					DropPiece(0.38f);
					return false;
				}
				if (piece.Type == PieceType.none)
				{
					Debug.LogError("PieceNone, " + piece.LastPos);
					DropPiece(0.38f);
					return false;
				}

			}


			// The chain count rises only after every piece in the list has passed the checks
			// above.
			GameManager.action.ChainNum += 1;


			// Exactly three pieces, or a list whose first piece is a fashion_piece, are destroyed
			// with score value 60. For example, four fashion pieces are destroyed rather than
			// merged into a power piece.
			if (List_Num == 3 || pieceList[0].state == PieceState.fashion_piece)
			{
				GameManager.action.PuzzleScore = 60;
				destroyPiece(pieceList);
				DropPiece(0.38f);
				return false;
			}

			// If any piece is already marked PowerPiece, the whole group is dropped without
			// merging. Otherwise every piece is marked before reGroup, so a later list containing
			// any of them is rejected by this same check.
			if(List_Num >= 4)
			{
				foreach (var piece in pieceList)
				{
					if (piece.situation == PieceSituation.PowerPiece)
					{
						DropPiece(0.38f);
						Debug.LogError("ダメ Piece" + piece.LastPos);
						return false;
					}

				}
				foreach (var piece in pieceList)
				{
					piece.situation = PieceSituation.PowerPiece;
				}

				reGroup(pieceList, type,pos);
				DropPiece(0.38f);

			}

			// Lists of one or two pieces also arrive here and return true with nothing done.
			return true;
		}


		private void destroyPiece(List<Piece> pieceList)
		{
			foreach (var piece in pieceList)
			{
				// Pieces already Dead are skipped, so none is destroyed a second time.
				if (piece.situation != PieceSituation.Dead)
				{
					piece.Destory(false, false, false, false);
				}
			}
		}


		/// <summary>
		/// Runs the action of each eviPiece piece, then builds the power piece. It destroys
		/// sle-state pieces while counting them and slides the remaining plain pieces to the power
		/// piece's cell.
		/// </summary>
		private void reGroup(List<Piece> pieceList, PieceType type, Vector2 pos)
		{
			foreach (var piece in pieceList)
			{
				if (piece.State == PieceState.eviPiece)
				{
					piece.theOne.PieceAction();
				}
			}

			Piece powerPiece = PiecePower(pieceList, type, pos);

			int destroyCount = 0;
			List<Piece> groupPieceList = new List<Piece>();

			foreach (var piece in pieceList)
			{
				// Pieces that already carry a power type are neither regrouped nor destroyed here.
				if(piece.powerType == PowerType.none && piece.State != PieceState.sle)
				{
					groupPieceList.Add(piece);
				}
				else if(piece.State == PieceState.sle)
				{
					piece.Destory(false, false, false, false);
					destroyCount += 1;
				}
			}

			if(powerPiece != null)
			{
				// The power piece's FixDestroy runs before any other piece starts moving toward
				// it.
				powerPiece.theOne.FixDestroy ();
			}
			foreach (var piece in groupPieceList)
			{
				if(powerPiece != null)
				{
					piece.ReGroup(powerPiece.LastPos);
				}
				else
				{
					Debug.LogError ("バグ Null PowerPiece");
				}
			}

            // When two or more sle pieces were destroyed, the new power piece is destroyed as
            // well, unless it is a rainbow.
            if(powerPiece != null && destroyCount >= 2)
            {
                if(powerPiece.powerType != PowerType.rainbow)
                {
					powerPiece.Destory (false, false, false, false);
                }
            }
		}



		/// <summary>
		/// ピースの入れ替え
		/// </summary>
		/// <param name="firstPiece">1の位置</param>
		/// <param name="secondPiece">2の位置</param>
		void swapPiecePosition(GameObject firstPiece, GameObject secondPiece)
		{
			// Swaps the Position values only. LastPos is left untouched and no tween starts. Each
			// piece is then written into the map slot of its new Position, and temp is the same
			// object as firstSp.
			Piece firstSp = firstPiece.GetComponent<Piece>();
			Piece secondSp = secondPiece.GetComponent<Piece>();

			Vector3 tempPos = firstSp.Position;
			firstSp.Position = secondSp.Position;
			secondSp.Position = tempPos;

			Piece temp = firstSp;

			pieceMap[(int)secondSp.Position.x * width + (int)secondSp.Position.y] = secondSp;
			pieceMap[(int)firstSp.Position.x * width + (int)firstSp.Position.y] = temp;
		}

		/// <summary>
		/// Both destination cells are copied before LastPos is overwritten. Each piece is written
		/// into the other's map slot, the LastPos values are exchanged, and both tween over
		/// swapSpeed.
		/// </summary>
		public void swapPiecePosition(Piece firstPiece, Piece secondPiece)
		{

			firstPiece.ResetScale (true);
			secondPiece.ResetScale (true);


			Vector3 tempDestPos = new Vector3(firstPiece.LastPos.x,firstPiece.LastPos.y);
			Vector3 secDestPos = new Vector3(secondPiece.LastPos.x,secondPiece.LastPos.y);

			firstPiece.RemoveFromList ();
			secondPiece.RemoveFromList ();

			pieceMap[(int)secDestPos.x * width + (int)secDestPos.y] = firstPiece;
			pieceMap[(int)tempDestPos.x * width + (int)tempDestPos.y] = secondPiece;	

			firstPiece.LastPos = secDestPos;
			secondPiece.LastPos = tempDestPos;

			Util.MoveTo(firstPiece.gameObject,secDestPos,swapSpeed);
			Util.MoveTo(secondPiece.gameObject,tempDestPos,swapSpeed);

		}

		/// <summary>
		/// Moves gim to nextPos; pos is only used for the bounds check. The swapping flag stops a
		/// second request for the same piece while one is under way. An occupied target becomes a
		/// two-way swap, while an empty target takes gim alone.
		/// </summary>
		public static void SwapGimmickPiece(Piece gim, Vector2 pos, Vector2 nextPos, float swapspeed = 0.4f, float z = 0f, bool nocheck = false)
		{
			if (!checkArea(pos))
			{
				Debug.LogError("Swap error " + pos);
				return;
			}
			if(gim == null || gim.swapping)
			{
				return;
			}
			gim.swapping = true;
			int nxtx = (int)nextPos.x;
			int nyty = (int)nextPos.y;

			// Unity's implicit bool on the component is true only when a live piece occupies the
			// target cell.
			if (pieceMap[nxtx * width + nyty])
			{
				SwapGimmickPiece2(gim, pos, nextPos, swapspeed, z, nocheck);
				return;
			}
	
			// The new cell is truncated to integers before being stored as LastPos, so a
			// fractional nextPos is tweened to exactly but recorded rounded down.
			Vector3 scurxy = new Vector3(nxtx, nyty);
			gim.RemoveFromList();
			pieceMap[nxtx * width + nyty] = gim;

			Util.MoveTo(gim.gameObject, nextPos, swapspeed, 0f);

			gim.LastPos = scurxy;
			gim.theOne.EndSwapAnimation(swapspeed);
		}

		public static void SwapGimmickPiece2(Piece firstPiece, Vector2 pos, Vector2 nextPos, float swapspeed,float z, bool nocheck = false)
		{
			int nxtx = (int)nextPos.x;
			int nyty = (int)nextPos.y;
			Piece secondPiece = PieceMap[nxtx * width + nyty];

			if (firstPiece == null || secondPiece == null)
			{
				SwapGimmickPiece(firstPiece, pos, nextPos, swapspeed, z, nocheck);
				return;
			}

			// Unless nocheck is set, both pieces must be Ready or Moving. Otherwise
			// firstPiece.swapping is cleared so a later request for it is accepted again.
			if (!nocheck)
			{
				if (firstPiece.situation != PieceSituation.Ready && firstPiece.situation != PieceSituation.Moving)
				{
					firstPiece.swapping = false;
					return;
				}

				if (secondPiece.situation != PieceSituation.Ready && secondPiece.situation != PieceSituation.Moving)
				{
					firstPiece.swapping = false;
					return;
				}
			}

			firstPiece.ResetScale (true);
			secondPiece.ResetScale (true);

			// Cells are copied before the map and LastPos change, for the same reason as in the
			// instance swap above.
			Vector3 firstPos = new Vector3(firstPiece.LastPos.x,firstPiece.LastPos.y);
			Vector3 secondPos = new Vector3(secondPiece.LastPos.x,secondPiece.LastPos.y);

			firstPiece.RemoveFromList ();
			secondPiece.RemoveFromList ();

			PieceMap[(int)secondPos.x * width + (int)secondPos.y] = firstPiece;
			PieceMap[(int)firstPos.x * width + (int)firstPos.y] = secondPiece;	

			firstPiece.LastPos = secondPos;
			secondPiece.LastPos = firstPos;

			Util.MoveTo(firstPiece.gameObject,secondPos,swapspeed);
			Util.MoveTo(secondPiece.gameObject,firstPos,swapspeed);

			// The end of the swap animation is scheduled 0.1 seconds after the move tween's
			// duration.
			firstPiece.theOne.EndSwapAnimation (swapspeed+0.1f);
			secondPiece.theOne.EndSwapAnimation (swapspeed+0.1f);

		}

		/// <summary>
		/// 一方向取得
		/// </summary>
		/// <returns>The top.</returns>
		/// <param name="pos">Position.</param>
		public static List<Piece> GetTop(Vector2 pos, Vector2 curPos, PieceType type, PieceState state)
		{
			// Walks upward from the cell above pos and collects consecutive matchable pieces of
			// the given type, stopping at the first cell that fails. The start cell is never
			// included. For example, with pos (2,3) and same-type pieces at y 4 and 5 and a
			// different type at 6, the result is the pieces at (2,4) and (2,5).
			List<Piece> Lists = new List<Piece> ();
			for (int i = (int)pos.y+1; i < Grid.height; i++) {
				Piece obj = pieceMap[(int)pos.x * width + i];
				// In normal mode a fashion_piece breaks the run. When state is fashion_piece, only
				// pieces in that same state join.
				if (state != PieceState.fashion_piece) 
				{
					// Reaching row curPos.y ends the scan. Only the y coordinate is compared here.
					if (i != curPos.y && obj && obj.match && (int)obj.Type == (int)type && obj.State != PieceState.fashion_piece) 
					{
						// A none type or a Dead piece ends the run without being added.
						if (type == PieceType.none || obj.situation == PieceSituation.Dead) 
						{
							return Lists;
						}
						Lists.Add (obj);
					} 
					else 
					{
						return Lists;
					}
				} 
				else 
				{
					if (i != curPos.y && obj && obj.match && (int)obj.Type == (int)type && obj.State == state) 
					{
						if (type == PieceType.none || obj.situation == PieceSituation.Dead) 
						{
							return Lists;
						}
						Lists.Add (obj);
					} 
					else 
					{
						return Lists;
					}
				}
					
			}
			return Lists;
		}

		public static List<Piece> GetBot(Vector2 pos,Vector2 curPos,PieceType type, PieceState state)
		{
			// Same scan as GetTop, walking down from y-1 to row 0, with curPos.y ending it.
			List<Piece> Lists = new List<Piece> ();
			for(int i = (int)pos.y-1;i >= 0;i--){
				Piece obj = pieceMap[(int)pos.x * width + i];
				if (state != PieceState.fashion_piece) 
				{
					if (i != curPos.y && obj && obj.match && (int)obj.Type == (int)type && obj.State != PieceState.fashion_piece) 
					{
						if (type == PieceType.none || obj.situation == PieceSituation.Dead) 
						{
							return Lists;
						}
						Lists.Add (obj);
					} 
					else 
					{
						return Lists;
					}
				} 
				else 
				{
					if (i != curPos.y && obj && obj.match && (int)obj.Type == (int)type && obj.State == state) 
					{
						if (type == PieceType.none || obj.situation == PieceSituation.Dead) 
						{
							return Lists;
						}
						Lists.Add (obj);
					} 
					else 
					{
						return Lists;
					}
				}
			}
			return Lists;
		}


		public static List<Piece> GetRight(Vector2 pos, Vector2 curPos, PieceType type, PieceState state)
		{
			// Same scan walking right along row pos.y, from x+1 to width-1. Here curPos.x, not y,
			// is the cell that ends it.
			List<Piece> Lists = new List<Piece> ();
			for(int i = (int)pos.x+1; i < Grid.width; i++)
			{
				Piece obj = pieceMap[i * width + (int)pos.y];
				if (state != PieceState.fashion_piece) 
				{
					if (i != curPos.x && obj && obj.match && (int)obj.Type == (int)type && obj.State != PieceState.fashion_piece) 
					{
						if (type == PieceType.none || obj.situation == PieceSituation.Dead) 
						{
							return Lists;
						}
						Lists.Add (obj);
					} 
					else 
					{
						return Lists;
					}
				} 
				else 
				{
					if (i != curPos.x && obj && obj.match && (int)obj.Type == (int)type && obj.State == state) 
					{
						if (type == PieceType.none || obj.situation == PieceSituation.Dead) 
						{
							return Lists;
						}
						Lists.Add (obj);
					} 
					else 
					{
						return Lists;
					}
				}
			}
			return Lists;

		}

		public static List<Piece> GetLeft(Vector2 pos, Vector2 curPos, PieceType type, PieceState state)
		{
			// Same scan walking left from x-1 to column 0, stopped by column curPos.x.
			List<Piece> Lists = new List<Piece> ();
			for(int i = (int)pos.x-1;i >= 0;i--)
			{
				Piece obj = pieceMap[i * width + (int)pos.y];
				if (state != PieceState.fashion_piece) 
				{
					if (i != curPos.x && obj && obj.match && (int)obj.Type == (int)type && obj.State != PieceState.fashion_piece) 
					{
						if (type == PieceType.none || obj.situation == PieceSituation.Dead) 
						{
							return Lists;
						}
						Lists.Add (obj);
					} 
					else 
					{
						return Lists;
					}
				} 
				else 
				{
					if (i != curPos.x && obj && obj.match && (int)obj.Type == (int)type && obj.State == state) 
					{
						if (type == PieceType.none || obj.situation == PieceSituation.Dead) 
						{
							return Lists;
						}
						Lists.Add (obj);
					} 
					else 
					{
						return Lists;
					}
				}
			}
			return Lists;
		}

		public void LoadParticleInit()
		{
			// Preloads each particle id listed in startLoadParticle.
			for (int i = 0; i < startLoadParticle.Length; i++)
			{
				LoadParticle(startLoadParticle[i]);
			}
		}

		public void LoadParticle(int parNum)
		{
			// Ids known either as loaded or as missing are not loaded again.
			if (gimParDic.ContainsKey(parNum) || nullParDic.ContainsKey(parNum))
			{
				return;
			}
			AssetBundle bundle = null;
			// The bundle file is named particleList[parNum] under the game data cache path, and
			// the prefab inside it is that name plus ".prefab".
			bundle = AssetBundle.LoadFromFile(Path.Combine(SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath, particleList[parNum]));
			if (bundle == null)
			{
				Debug.Log(parNum + "がない, Resourceからロードしてみるね");
				LoadParticleFromResource(parNum);
				return;
			}
			GameObject target = bundle.LoadAsset<GameObject>(string.Format("{0}.prefab", particleList[parNum]));
			gimParDic.Add(parNum, target);
			// Unload(false) releases the bundle while keeping the loaded prefab usable.
			bundle.Unload(false);
		}

		public void LoadParticleFromResource(int parNum)
		{
			string address = "Prefabs/Particles/prefabs/" + particleList[parNum];

			GameObject target = (GameObject)Resources.Load(address);

			// A missing resource is recorded in nullParDic, so InstantiateParticle substitutes
			// particle 15 instead of retrying the load.
			if (target)
			{
				gimParDic.Add(parNum, target);
			}
			else
			{
				if (!nullParDic.ContainsKey(parNum))
				{
					nullParDic.Add(parNum, 0);
				}
				Debug.Log(parNum + "Resourceがない");
			}
		}

		public void DeleteParticle()
		{
			gimParDic.Clear();
			nullParDic.Clear();
			// Animator slots are nulled rather than removed, so GetAnimator reloads them lazily
			// afterwards.
			for (int i = 0, length = gameAnimator.Length; i < length; i++)
			{
				gameAnimator[i] = null;
			}
			DeleteAudio();

			GC.Collect();
		}

		public GameObject InstantiateParticle(Vector2 localPosition, int num, float z = -5f, Transform local = null )
		{
			// Id 0 means no particle.
			if (num == 0)
			{
                return null;
            }
			Debug.Log("instance paticle : " + num);

            GameObject par = null;
			if (gimParDic.ContainsKey(num))
			{
				
				Debug.Log("instance paticle succes: " + num);
				par = Instantiate(gimParDic[num]);
			}
			else if (nullParDic.ContainsKey(num))
			{
				// An id known to be missing is replaced by prefab 15 when that one is cached;
				// otherwise nothing is spawned.
				if (gimParDic.ContainsKey(15))
				{
					par = Instantiate(gimParDic[15]);
				}
				else
				{
					Debug.Log (" NO Cloud Particle");
				}
			}
			else
			{
				// LoadParticle always leaves num in one of the two dictionaries, so this recursive
				// call takes one of the branches above and does not recurse again.
				LoadParticle(num);
				return InstantiateParticle(localPosition, num, z, local);
			}
			if (par == null)
			{
				return null;
			}

            Transform trans = null;
            if (local != null)
            {
                trans = local;
            }
            else
            {
                trans = GridManager.create.GetPieceParent;
            }

			Vector3 pos = new Vector3(localPosition.x, localPosition.y, z);

			// The prefab's own rotation is captured before reparenting and then reapplied as the
			// local rotation.
			Quaternion rot = par.transform.rotation;

			par.transform.SetParent(trans, false);

			// The position is applied only when no explicit parent was passed. With a
			// caller-supplied parent the particle stays at that parent's origin.
			if (!local)
			{
				par.transform.localPosition = pos;
			}
			par.transform.localRotation = rot;

			return par;
		}

		public void LoadAnimatorFromResource(int parNum)
		{
			// A slot that is already filled is kept. A failed load leaves the slot null, so the
			// next GetAnimator call retries it.
			if (gameAnimator[parNum] != null)
			{
				return;
			}
			string address = "controller/" + animatorList[parNum];

			RuntimeAnimatorController result =
				(RuntimeAnimatorController)Resources.Load(address);

			if (result)
			{
				gameAnimator[parNum] = result;
			}
			else
			{
				Debug.LogError(animatorList[parNum] + "Resourceがない");
			}
		}

		public RuntimeAnimatorController GetAnimator(int num)
		{
			// Loads the animator on first use and returns null, with an error log, when the
			// controller is missing.
			if (gameAnimator[num])
			{
				return gameAnimator[num];
			}
			LoadAnimatorFromResource(num);
			if (gameAnimator[num])
			{
				return gameAnimator[num];
			}
			Debug.LogError("Animator Missing :" + num + " ," + animatorList[num]);
			return null;
		}


		public static AnimationClip GetAnimationClip(string clipName)
		{
			// Clips are loaded from Resources on every call and not cached; a missing clip gives
			// null.
			string address = "Animation/" + clipName;

			AnimationClip result =
				(AnimationClip)Resources.Load(address);

			if (result)
			{
				return result;
			}
			return null;
		}



		public static Piece[] PieceMap
		{
			set { pieceMap = value; }
			get { return pieceMap; }
		}

		public void DeleteCache()
		{
			PieceBox.Clear ();
			// Every map slot is set to null while the array keeps its length.
			Array.Clear (pieceMap, 0, pieceMap.Length);
		}

		public Piece PieceInstantiate(int x, int y, Transform pieceParent, int id = -1)
		{
			// Id 57 is limited by keyLimit. For example, with keyLimit 2 the first two such
			// requests keep id 57 and the third becomes a random piece, as does every one once
			// keyOver is set.
			if (id == 57)
			{
				if (!keyOver)
				{
					if (keyLimit > 0)
					{
						keyLimit -= 1;
					}
					else
					{
						id = 0;
					}
				}
				else
				{
					id = 0;
				}
			}

			// Id -1 creates nothing and leaves the map untouched.
			if(id == -1)
				return null;
			//ランダム取得
			if (id == 0)
			{
				id = randomPiece(x,y,false);
			}

			PieceDataManager.PieceDataStruct data = PieceDataManager.GetPieceData(id);
			Piece newPiece = null;

			// Pooled pieces in PieceBox are reused from the front. A fresh instance is created
			// off-board at (-12,0) and registered in action.AllPiece.
			if (PieceBox.Count > 0)
			{
				newPiece = PieceBox[0];
				PieceBox.RemoveAt(0);
			}
			else
			{
				Debug.LogError("New Piece Instantiate");
                GameObject pie = Instantiate(GridManager.create.PiecePrefab);
                pie.transform.localPosition = (Vector2)new Vector2(-12, 0);
                newPiece = pie.GetComponent<Piece>();
                action.AllPiece.Add(newPiece);
				pie.transform.SetParent(GridManager.create.GetPieceParent, false);
			}

			if (newPiece)
			{
				pieceMap[(x * width) + y] = newPiece;
				newPiece.situation = PieceSituation.Ready;
				newPiece.ChooseClass (new Vector2 (x, y), data, true);
			} 
			else 
			{
				Debug.LogError ("Instatiate バグ");
			}
			DropPiece(0.38f);
			return pieceMap [x * width + y];

		}

		int randomAmount()
		{
			// The integer overload of Random.Range excludes its maximum, so the roll is 0 to
			// PieceLimit-1.
			return UnityEngine.Random.Range (0, StageManager.PieceLimit);
		}

		/// <summary>
		/// Rerolls while the two cells to the left, or the two cells below, both hold pieces of the
		/// rolled type. After more than 100 rejections it returns 1. The result is rd+1, for
		/// example rd 2 returns type id 3.
		/// </summary>
		public int randomPiece(int _x, int _y, bool a = false)
		{
			int rd = -1;
			int count = 0;
			while(true)
			{

				rd = randomAmount();
				///3つ繋がり防止
				if(_x >= 2 && (pieceMap[(_x-1) * width + _y] != null && pieceMap[(_x-2) * width + _y] != null) && rd == (int)pieceMap[(_x-1) * width + _y].type && rd == (int)pieceMap[(_x-2) * width + _y].type)
				{
					count += 1;
					if (count > 100) 
					{
						return 1;
					}
					continue;
				}
				///つなぎチェックースタート
				if(_y >= 2 && (pieceMap[_x * width + (_y-1)] != null && pieceMap[_x * width + (_y-2)] != null) && (int)pieceMap[_x * width + (_y-1)].type == rd && (int)pieceMap[_x * width + (_y-2)].type == rd)
				{	
					count += 1;
					if (count > 100) 
					{
						return 1;
					}
					continue;
				}
				///つなぎチェックーーーーーーエンド
				return rd+1;
			}
		}

		///<summary>
		/// 繋がり防止妖精さんバージョン
		/// </summary>

		private int randomPiece (int x, int y)
		{
			// Works on flat map indices: the two preceding indices are compared first, and it
			// rerolls with no cap while either of them is null or both match. Below index 18 that
			// check alone decides; from 18 up, the cells one and two widths back must also not
			// both match.
			int rd = -1;
			int coordinate = x * width + y;

			while(true)
			{
				rd = randomAmount();


				if (coordinate >= 2) {

					if (pieceMap [coordinate - 1] == null || pieceMap [coordinate - 2] == null)
						continue;
					//同じ種類じゃなかったら参照
					if (rd != (int)pieceMap [coordinate - 1].type || rd != (int)pieceMap [coordinate - 2].type) {
						//左下だったら縦の繋がり確認しないでリターン
						if (coordinate < 18)
							return rd + 1;

						//--y行く
						if (coordinate >= 18) {
							//一つ前と二つ前が同じ種類じゃなかったら
							if (rd != (int)pieceMap [coordinate - width].type || rd != (int)pieceMap [coordinate - width * 2].type) {
						
								return rd + 1;
							}
							continue;
						}
					} else
						continue;
				} else {
					return rd + 1;
				}
			}
		}


		/// <summary>
		/// Picks a host cell and assigns the power type chosen by instancePowerPiece. It then sets
		/// the host's state, sound and score (bomb 120, arrows 90, rainbow 150) and returns the
		/// host, which may be null.
		/// </summary>
		public Piece PiecePower(List<Piece> pieceList, PieceType type, Vector2 pos )
		{
			int x = (int)pos.x;
			int y = (int)pos.y;
			bool isPow = false;

			List<Piece> powerExistPiece = new List<Piece> ();
			Piece inputPowerPiece = null;
			List<Piece> workList = new List<Piece> ();

			// Pieces carrying a power other than rainbow are collected. If any exist, the first
			// normal-state piece in the list becomes the host, and every other piece in the list
			// is destroyed afterward.
			foreach (var p in pieceList) {

				if (p.powerType != PowerType.none && p.powerType != PowerType.rainbow) {
					workList.Add (p);
				}
			}

			Vector3 Standard = getStandardPiece (pieceList);
			Vector2 instPos = pos;


			if (workList.Count > 0) {


				foreach (var piece in pieceList) {


					if (piece.state == PieceState.normal && !isPow) {
						instPos = new Vector2 (piece.LastPos.x, piece.LastPos.y);
						inputPowerPiece = piece;
						isPow = true;
					}

				}

			}

			// Without such a host, whatever piece sits at pos becomes the host.
			if (inputPowerPiece == null && pieceMap [(int)instPos.x * width + (int)instPos.y]) {
				inputPowerPiece = pieceMap [(int)instPos.x * width + (int)instPos.y];
			}

			if(inputPowerPiece)
				inputPowerPiece.powerType = instancePowerPiece(pieceList, instPos);




			if (inputPowerPiece != null && inputPowerPiece.powerType == PowerType.initiatingBomb) {
				AudioManager.PlaySoundEffect (AudioManager.GameSe.bombGet, 1.0f);
				Debug.Log ("Bomb Dekita");
				DestroyFixGimmick (inputPowerPiece);
				inputPowerPiece.ChangeState(PieceState.bomb,type, 1);
				GameManager.action.PuzzleScore = 120;
			} else if (inputPowerPiece != null && inputPowerPiece.powerType == PowerType.arrowHorizontal) {
				AudioManager.PlaySoundEffect (AudioManager.GameSe.yajirushiGet, 1.0f);
				DestroyFixGimmick (inputPowerPiece);
				Debug.Log ("Arrow Dekita");
				inputPowerPiece.ChangeState(PieceState.arrowHorizontal,type, 1);
				GameManager.action.PuzzleScore = 90;
			} else if (inputPowerPiece != null && inputPowerPiece.powerType == PowerType.arrowVertical) {
				Debug.Log ("Arrow Dekita3");
				AudioManager.PlaySoundEffect (AudioManager.GameSe.yajirushiGet, 1.0f);
				DestroyFixGimmick (inputPowerPiece);
				inputPowerPiece.ChangeState(PieceState.arrowVertical,type, 1);
				GameManager.action.PuzzleScore = 90;
			}
			else if(inputPowerPiece != null && inputPowerPiece.powerType == PowerType.rainbow)
			{
				AudioManager.PlaySoundEffect(AudioManager.GameSe.rainbowGet, 1.0f);
				DestroyFixGimmick(inputPowerPiece);
				// Rainbow targets are checked using the host's current type plus one, before
				// ChangeState replaces its type with aoyama.
				inputPowerPiece.CheckTarget(false, (int)inputPowerPiece.Type + 1, true, false);
				inputPowerPiece.ChangeState (PieceState.rainbow,PieceType.aoyama, 0);
				GameManager.action.PuzzleScore = 150;
			}


			if (workList.Count > 0) {

				foreach (var piece in pieceList) {
					if (piece == inputPowerPiece) 
						continue;
					piece.Destory (false, false, false, false);


				}
			}
			// The host is set to Waiting, and the grid object under its cell takes damage.
			if (inputPowerPiece) {

				inputPowerPiece.situation = PieceSituation.Waiting;

				GridManager.GridObjDamage ((int)inputPowerPiece.LastPos.x, (int)inputPowerPiece.LastPos.y);
			}
			DropPiece(0.38f);
			return inputPowerPiece;

		}


		/// <summary>
		/// Returns the minimum x, a y from pieces other than the first that sit in that column, and
		/// the largest y overall. For pieces at (1,2),(1,3),(1,4),(2,4) it returns (1,4,4).
		/// </summary>
		private Vector3 getStandardPiece(List<Piece> piece)
		{
			int min = checkMinXCordinate(piece);
			float small = piece[0].LastPos.y;
			float big = piece[0].LastPos.y;
			float Z = piece [0].LastPos.y;
			int count = 0;
			for (int i = 1; i < piece.Count; i++) 
			{
				if (piece [i].LastPos.x == min) 
				{
					count += 1;
					small = (small < piece[i].LastPos.y)? small:piece[i].LastPos.y;  
					big = (small > piece[i].LastPos.y)? small:piece[i].LastPos.y;  

				}
				Z = (Z > piece[i].LastPos.y)? Z:piece[i].LastPos.y; 
			}
			if (count == 1)
			{
				small = big;
			}
			Vector3 standardPiece = new Vector3(min, big, Z);	
			return standardPiece;
		}

		private int checkMinXCordinate(List<Piece> piece)
		{
			// The list must not be empty. The smallest x is truncated to an int.
			float minX = piece[0].LastPos.x;

			for (int i = 1; i < piece.Count; i++) {
				minX = (minX < piece[i].LastPos.x)? minX:piece[i].LastPos.x;  
			}
			return (int)minX;
		}

	}
}
