/*
 * Runs weather-style board effects and a small step interpreter for piece behaviour. Blizzard,
 * Snow, Sun, Rain and Sakura pick random pieces and damage them, turn them into other piece data
 * or change their state, with particles and sounds. ReadPieceAction walks an array of
 * PieceFuctionValue steps from index 0; InvokePieceMethod runs the step chosen by its index and
 * returns the next step index, or -1 to stop. Plain steps continue at nextFunct, check steps
 * choose between nextFunct and nextFunct2, and a wait step hands the rest of the chain to a
 * coroutine. Steps share state through Container.theOne: tPiece is set by check steps and used by
 * move and delete steps, and subPiece collects spawned pieces that then move with the container.
 */
namespace GameScene.Manager
{
	using System.Collections;
	using GameScene.Object;
	using GameScene.Utility;
	using UnityEngine;

	public partial class PieceManager : Grid
	{

		/// <summary>
		/// Damages between 4 and 9 Ready pieces. It walks the board indices returned by
		/// RandomManager.GetRandom, skipping empty cells and pieces in any other situation, and
		/// stops once the count reaches zero or the list ends. If fewer Ready pieces exist, all of
		/// them are hit.
		/// </summary>
		void Blizzard()
		{

			// The int overload of Random.Range excludes its upper bound, so this yields 4 to 9.
			int totalCount = UnityEngine.Random.Range(4, 10);

			int[] trueNumbers = RandomManager.GetRandom(Width * Height);

			for (int i = 0; i < trueNumbers.Length; i++)
			{
				Piece pieces = PieceMap[trueNumbers[i]];
				if (pieces && pieces.situation == PieceManager.PieceSituation.Ready)
				{
					action.InstantiateParticle(pieces.Position, 47, -5f);
					pieces.GimmickDamage(pieces);
					totalCount--;
					if (totalCount <= 0)
						break;
				}
			}
		}

		/// <summary>
		/// Turns 2 to 4 normal pieces into piece data 242. The weather sound plays only for the
		/// first target, so an empty pick makes no sound.
		/// </summary>
		void Snow()
		{
			action.InstantiateParticle(new Vector3(4f, 9f), 236, -5f);
			int count = UnityEngine.Random.Range(2, 5);
			System.Collections.Generic.List<Piece> targets = GetRandomPiece(PieceManager.PieceState.normal, count, true, 6);
			for (int i = 0; i < targets.Count; i++)
			{
				action.InstantiateParticle(targets[i].Position, 47, -5f);
				targets[i].ChooseClass(targets[i].Position, PieceDataManager.GetPieceData(242), false, false);
				if (i == 0)
				{
					PlaySound("tenki", tenkiPieceAudio[2]);
				}
			}
		}

		/// <summary>
		/// Runs three passes of up to 3 pieces each: frozen_piece pieces go back to normal at level
		/// 1, then snow pieces and frozen_water pieces become piece data 81. Only the first two
		/// passes play a sound, once each.
		/// </summary>
		void Sun()
		{
			action.InstantiateParticle(new Vector3(4f, 9f), 234, -5f);
			System.Collections.Generic.List<Piece> frozen = GetRandomPiece(PieceManager.PieceState.frozen_piece, 3, true, 6);
			for (int i = 0; i < frozen.Count; i++)
			{
				action.InstantiateParticle(frozen[i].Position, 47, -5f);
				frozen[i].ChangeState(PieceManager.PieceState.normal, 1);
				if (i == 0)
				{
					PlaySound("tenki", tenkiPieceAudio[0]);
				}
			}
			System.Collections.Generic.List<Piece> melted = GetRandomPiece(PieceManager.PieceState.snow, 3, true, 6);
			for (int i = 0; i < melted.Count; i++)
			{
				action.InstantiateParticle(melted[i].Position, 47, -5f);
				melted[i].ChooseClass(melted[i].Position, PieceDataManager.GetPieceData(81), false, false);
				if (i == 0)
				{
					PlaySound("tenki", tenkiPieceAudio[0]);
				}
			}
			melted.Clear();
			// The third pass reuses the list variable for a fresh pick.
			melted = GetRandomPiece(PieceManager.PieceState.frozen_water, 3, true, 6);
			for (int i = 0; i < melted.Count; i++)
			{
				action.InstantiateParticle(melted[i].Position, 47, -5f);
				melted[i].ChooseClass(melted[i].Position, PieceDataManager.GetPieceData(81), false, false);
			}
		}

		/// <summary>
		/// Turns up to 3 normal pieces into piece data 81 or 103; Random.Range(0, 2) gives 0 or 1,
		/// so each is an even chance.
		/// </summary>
		void Rain()
		{
			action.InstantiateParticle(new Vector3(4f, 9f), 237, -5f);
			System.Collections.Generic.List<Piece> targets = GetRandomPiece(PieceManager.PieceState.normal, 3, true, 6);
			for (int i = 0; i < targets.Count; i++)
			{
				action.InstantiateParticle(targets[i].Position, 47, -5f);
				int dataId = 81;
				int randomNum = UnityEngine.Random.Range(0, 2);
				if (randomNum == 1)
				{
					dataId = 103;
				}
				targets[i].ChooseClass(targets[i].Position, PieceDataManager.GetPieceData(dataId), false, false);
			}
		}

		/// <summary>
		/// Puts up to 5 normal pieces into eviPiece state with a random level. Random.Range(0, 10)
		/// gives 0 to 9: 0, 1 and 2 give level 2 (30%), 3 gives level 3 (10%), and 4 to 9 keep
		/// level 1 (60%).
		/// </summary>
		void Sakura()
		{
			action.InstantiateParticle(new Vector3(4f, 9f), 302, -5f);
			System.Collections.Generic.List<Piece> targets = GetRandomPiece(PieceManager.PieceState.normal, 5, false, 6);
			for (int i = 0; i < targets.Count; i++)
			{
				int randomNum = UnityEngine.Random.Range(0, 10);
				int level = 1;
				if (randomNum <= 2)
				{
					level = 2;
				}
				else if (randomNum <= 3)
				{
					level = 3;
				}
				action.InstantiateParticle(targets[i].Position, 47, -5f);
				targets[i].ChangeState(PieceManager.PieceState.eviPiece, level);
			}
		}

		/// <summary>
		/// Replaces tenkiSE with a new array holding one slot per file name, then passes each name
		/// and each tenkiPieceAudio entry to action.GetPieceAudio.
		/// </summary>
		public void LoadSECo(string[] filename)
		{
			tenkiSE = new AudioClip[filename.Length];
			for (int i = 0; i < filename.Length; i++)
			{
				action.GetPieceAudio(filename[i]);
			}
			for (int i = 0; i < tenkiPieceAudio.Length; i++)
			{
				action.GetPieceAudio(tenkiPieceAudio[i]);
			}
		}

		/// <summary>
		/// Runs a step chain from index 0 on the current frame until a step returns -1. The loop
		/// has no step limit, so step data must lead to -1. A wait step returns -1 here, and its
		/// coroutine carries on later.
		/// </summary>
		public void ReadPieceAction(Piece Container, int ActionId, PieceFuctionValue[] allInfo,
int param1 = 0, int param2 = 0, Piece gim = null)
		{
			if (!Container) return;

			int nextFun = 0;

			while (nextFun != -1)
			{
				nextFun = InvokePieceMethod(Container, ActionId, allInfo, nextFun, param1, param2, gim);
			}
		}
		/// <summary>
		/// Same loop as ReadPieceAction but starting at a given step; WaitAndContinueFunction uses
		/// it to carry on after a wait.
		/// </summary>
		public void ResumeReadPieceAction(Piece Container, int ActionId, PieceFuctionValue[] allInfo,
int param1, int param2, Piece gim, int nextFunct)
		{
			if (!Container) return;

			int nextFun = nextFunct;

			while (nextFun != -1)
			{
				nextFun = InvokePieceMethod(Container, ActionId, allInfo, nextFun, param1, param2, gim);
			}
		}


		/// <summary>
		/// Executes one step and returns the index of the step to run next. The chain ends (-1)
		/// when the container is gone or has no theOne, after a wait or CallOtherBaseFunction step,
		/// and on an unknown step index.
		/// </summary>
		int InvokePieceMethod(Piece Container, int ActionId, PieceFuctionValue[] info, int actualIndex,
int param1 = 0, int param2 = 0, Piece gim = null)
		{
			if (!Container || Container.theOne == null) return -1;

			PieceFuctionValue now = info[actualIndex];

			object[] nowParam = now.param;

			// For sPCheck 1 or 3 and action ids 1, 2, 7 or 13, the literal strings "param1" and
			// "param2" in the step's parameters become the caller's ints. They are written into a
			// copy, so the stored step data keeps its placeholders for the next run.
			if (Container && Container.theOne.sPCheck > 0)
			{
				int spB = Container.theOne.sPCheck;
				if (spB == 1 || spB == 3)
				{
					if (ActionId == 1 || ActionId == 2 || ActionId == 7 || ActionId == 13)
					{
						// Because now.param is also pointed at the copy, check steps that read
						// func.param see the substituted ints too.
						now.param = nowParam = (object[])nowParam.Clone();
						for (int i = 0; i < nowParam.Length; i++)
						{
							if (nowParam[i] == null) continue;
							if (nowParam[i] as string == "param1")
								nowParam[i] = param1;
							else if (nowParam[i] as string == "param2")
								nowParam[i] = param2;
						}
					}
				}
			}


			switch (now.index)
			{
				case 0:
					// Returning -1 stops the current loop; the coroutine resumes at this step's
					// nextFunct, so the following steps run once, after the delay.
					StartCoroutine(WaitAndContinueFunction(Container, ActionId, info, now, nowParam, param1, param2, gim));
					return -1;
				case 1:
					CallOtherBaseFunction(Container, nowParam);
					return -1;

				case 2:
					PlaySound(Container, nowParam);
					break;
				case 3:
					SimplePlayParticle(Container, nowParam);
					break;
				case 4:
					ComplexPlayParticle(Container, nowParam, gim);
					break;

				case 5:
					GetAnimator(Container, nowParam);
					break;
				case 6:
					SetAnimatorTrigger(Container, nowParam);
					break;
				case 7:
					SetAnimatorBool(Container, nowParam);
					break;

				case 8:
					// Check steps return their own choice of nextFunct or nextFunct2 instead of
					// falling through to the shared return.
					return ChangeState(Container, now);

				case 9:
					return ChangeNearPieceState(Container, now);

				case 10:
					return RandomPieceChangeState(Container, now);

				case 11:
					HpDown(Container, nowParam);
					break;

				case 12:
					return CheckHp(Container, now);

				case 13:
					Die(Container, nowParam);
					break;

				case 14:
					ChangeSprite(Container, nowParam);
					break;
				case 15:
					ChangeId(Container, nowParam);
					break;
				case 16:
					return CheckIntMinus(Container, now, param1, param2);
				case 17:
					return CheckIntEqual(Container, now, param1, param2);
				case 18:
					DummyTargetCheck(Container, nowParam);
					break;
				case 19:
					SetInt(Container, nowParam);
					break;
				case 20:
					Remove(Container);
					break;
				case 21:
					SetSituation(Container, nowParam);
					break;
				case 22:
					FlyAway(Container, nowParam);
					break;
				case 23:
					SetBossAnimator(Container, nowParam);
					break;
				case 24:
					SetBossHp(Container, nowParam);
					break;
				case 25:
					BossDamage(Container, nowParam);
					break;
				case 26:
					GimmickDamage(Container, nowParam);
					break;
				case 27:
					CreateSubPiece(Container, nowParam);
					break;
				case 28:
					SetSubPieceSprite(Container, nowParam);
					break;
				case 29:
					SubPieceMove(Container, nowParam);
					break;
				case 30:
					DeletePiece(Container, nowParam);
					break;
				case 31:
					return CheckNearPieceState(Container, now);
				case 32:
					PieceMoveOver(Container, nowParam);
					break;
				case 33:
					return CheckPieceState1(Container, now);
				case 34:
					SetIntMinus(Container, nowParam);
					break;
				case 35:
					SetIntPlus(Container, nowParam);
					break;
				case 36:
					CreateGimmickAtOutOfRange(Container, nowParam);
					break;

				case 37:
					return CheckNearPieceStateComplex(Container, now);

				case 38:
					TargetPieceDamage(Container);
					break;

				case 39:
					return CheckGimmickValue(Container, now, gim);

				case 40:
					ChangeNearPiece(Container, nowParam);
					break;

				case 41:
					ChangeNearPieceTotal(Container, nowParam);
					break;
				default: return -1;
			}

			// Every plain action step continues at nextFunct.
			return now.nextFunct;
		}



		/// <summary>
		/// Replaces the placeholders "gim.A", "gim.state" and "gim.id" in a parameter with the gim
		/// piece's acquisition, state as an int, or id. With no gim the parameter becomes -1; any
		/// other value is left as it is.
		/// </summary>
		void checkGim(ref object obj, Piece gim)
		{
			if ((string)obj == "gim.A")
			{
				if (gim)
				{
					obj = gim.acquisition;
				}
				else
				{
					obj = -1;
				}

			}
			else if ((string)obj == "gim.state")
			{
				if (gim)
				{
					obj = (int)gim.state;
				}
				else
				{
					obj = -1;
				}

			}
			else if ((string)obj == "gim.id")
			{
				if (gim)
				{
					obj = gim.id;
				}
				else
				{
					obj = -1;
				}

			}
		}

		/// <summary>
		/// Reads a container value by code: 0 hp, 1 id, 2 acquisition, 3 limit, 4 to 8
		/// theOne.sozai[0] to [4], 9 state, 10 type; any other code gives 0. Codes 0 to 8 match
		/// those of CheckIntMinus, CheckIntEqual, SetInt, SetIntMinus and SetIntPlus, while 9 and
		/// 10 mean something else in those methods.
		/// </summary>
		int TakeValue(Piece Container, int input)
		{
			int returnNum = input;
			switch (returnNum)
			{
				case 0:
					return Container.hp;
				case 1:
					return Container.id;
				case 2:
					return Container.acquisition;
				case 3:
					return Container.limit;
				case 4:
					return Container.theOne.sozai[0];
				case 5:
					return Container.theOne.sozai[1];
				case 6:
					return Container.theOne.sozai[2];
				case 7:
					return Container.theOne.sozai[3];
				case 8:
					return Container.theOne.sozai[4];
				case 9:
					return (int)Container.state;
				case 10:
					return (int)Container.type;
				default:
					return 0;
			}

		}


		/// <summary>
		/// param[0] is the delay in hundredths of a second: 150 waits 1.5 s. The integer is divided
		/// by 100f, so fractions are kept. The chain then resumes with the same param1, param2 and
		/// gim.
		/// </summary>
		IEnumerator WaitAndContinueFunction(Piece Container, int ActionId, PieceFuctionValue[] info, PieceFuctionValue func, object[] param, int param1 = 0, int param2 = 0, Piece gim = null)
		{
			int time = (int)param[0];
			yield return new WaitForSeconds(time / 100f);
			ResumeReadPieceAction(Container, ActionId, info, param1, param2, gim, func.nextFunct);
		}

		void CallOtherBaseFunction(Piece Container, object[] param)
		{
			Container.CallOtherBaseFunction((int)param[0]);
		}

		void PlaySound(Piece Container, object[] param)
		{
			Container.theOne.PlaySound((int)param[0], (int)param[1]);
		}
		/// <summary>
		/// param[0] indexes the piece's pa table to get the particle id; the particle spawns at the
		/// piece's position.
		/// </summary>
		GameObject SimplePlayParticle(Piece Container, object[] param)
		{			
			return action.InstantiateParticle(Container.Position, Container.pa[(int)param[0]], -5f);
		}
		/// <summary>
		/// Spawns a particle whose id comes from the piece's tg table at param[2], with scale
		/// param[3]. param[4] picks the parent: 0 is the piece's animator, 1 is the hit piece's
		/// animator when there is one, and anything else, or a missing hit piece, is the grid's
		/// piece parent.
		/// </summary>
		GameObject ComplexPlayParticle(Piece Container, object[] param, Piece HitPiece)
		{
			Vector3 pos = Container.Position;
			// The position comes from param[0] and param[1] alone, and is applied as a local
			// position after spawning, so it is relative to the chosen parent.
			pos = new Vector3((int)param[0], (int)param[1]);
			int id = Container.tg[(int)param[2]];
			int scale = (int)param[3];
			Transform t = GridManager.create.GetPieceParent;
			switch ((int)param[4])
			{
				case 0:
					t = Container.animator.transform;
					break;
				case 1:
					if (HitPiece)
					{
						t = HitPiece.animator.transform;
					}
					break;
			}

			UnityEngine.GameObject go = action.InstantiateParticle(pos, id, scale, t);
			if (go)
			{
				go.transform.localPosition = pos;
			}
			return go;
		}

		/// <summary>
		/// Unlike the trigger and bool steps, this one does not check the animator for null.
		/// </summary>
		void GetAnimator(Piece Container, object[] param)
		{
			int id = (int)param[0];

			Container.animator.runtimeAnimatorController = action.GetAnimator(id);
		}

		void SetAnimatorTrigger(Piece Container, object[] param)
		{
			if (Container.animator != null)
				Container.animator.SetTrigger((string)param[0]);
		}
		void SetAnimatorBool(Piece Container, object[] param)
		{
			// Any value above 0 sets the bool to true; 0 or below sets false.
			var flg = (int)param[1] > 0 ? true : false;
			if (Container.animator != null)
				Container.animator.SetBool((string)param[0], flg);
		}

		/// <summary>
		/// Changes the container to the state at tg[param[0]]; a true result from
		/// ChangeStateAndCheck continues at nextFunct2, false at nextFunct.
		/// </summary>
		int ChangeState(Piece Container, PieceFuctionValue func)
		{
			bool result = ChangeStateAndCheck(Container, (PieceManager.PieceState)Container.tg[(int)func.param[0]]);


			if (!result)
			{
				return func.nextFunct;
			}

			return func.nextFunct2;
		}

		/// <summary>
		/// Passes five values read from the step's parameters to GetNearMaseXPieceChange: two
		/// states from the tg table, a particle id from the pa table, param[1] as is, and param[2]
		/// plus one, so 1 becomes 2. The branch follows the same true/false rule as ChangeState.
		/// </summary>
		int ChangeNearPieceState(Piece Container, PieceFuctionValue func)
		{
			bool result = GetNearMaseXPieceChange(Container.LastPos, (PieceManager.PieceState)Container.tg[(int)func.param[0]], (int)func.param[1], (int)func.param[2] + 1, (PieceManager.PieceState)Container.tg[(int)func.param[3]], Container.pa[(int)func.param[4]]);

			if (!result)
			{
				return func.nextFunct;
			}

			return func.nextFunct2;
		}
		/// <summary>
		/// Same branch rule as ChangeState; both states come from the tg table and the particle
		/// from the pa table.
		/// </summary>
		public int RandomPieceChangeState(Piece Container, PieceFuctionValue func)
		{
			bool result = RandomPieceChangeState((PieceManager.PieceState)Container.tg[(int)func.param[0]], (int)func.param[1], (PieceManager.PieceState)Container.tg[(int)func.param[2]], Container.pa[(int)func.param[3]], (int)func.param[4]);
			if (!result)
			{
				return func.nextFunct;
			}

			return func.nextFunct2;
		}

		/// <summary>
		/// Subtracts param[0] from hp and then calls SaveDataSet(true) on theOne.
		/// </summary>
		void HpDown(Piece Container, object[] param)
		{
			Container.hp -= (int)param[0];
			Container.theOne.SaveDataSet(true);
		}

		/// <summary>
		/// Branches on hp strictly below param[0]: with hp 2 and param[0] 3 it returns nextFunct2;
		/// with hp 3 it returns nextFunct.
		/// </summary>
		int CheckHp(Piece Container, PieceFuctionValue func)
		{
			//checkhp
			if (Container.hp < (int)func.param[0])
			{
				return func.nextFunct2;
			}

			return func.nextFunct;

		}

		/// <summary>
		/// Sets score from param[0], then param[1] picks the exit: 1 calls CheckTargetDie(true), 2
		/// calls Delete, and any other value calls ScaleAndDestroy.
		/// </summary>
		void Die(Piece Container, object[] param)
		{

			Container.score = (int)param[0];
			switch ((int)param[1])
			{
				case 1:
					Container.CheckTargetDie(true);
					break;
				case 2:
					Container.Delete();
					break;
				default:
					Container.ScaleAndDestroy();
					break;
			}
		}

		/// <summary>
		/// param[0] of -1 means the sprite follows hp: hp 3 picks sprite 2, and hp 0 gives -1,
		/// which is clamped to 0. Only the lower bound is clamped, so the index must stay below the
		/// length of mySprites.
		/// </summary>
		void ChangeSprite(Piece Container, object[] param)
		{
			int changeTo = (int)param[0];
			if ((int)param[0] == -1)
			{
				changeTo = Container.hp - 1;
			}

			if (changeTo < 0)
			{
				changeTo = 0;
			}
			Container.render.sprite = Container.mySprites[changeTo];
		}

		void ChangeId(Piece Container, object[] param)
		{
			Container.id = (int)param[0];
		}

		/// <summary>
		/// Reads a value by code (0 to 8 as in TakeValue, 9 and 10 are the caller's param1 and
		/// param2, other codes give 0) and returns nextFunct2 when it is strictly greater than
		/// param[1]. With hp 5 and param[1] 3 that is nextFunct2; with hp 3 it is nextFunct.
		/// </summary>
		int CheckIntMinus(Piece Container, PieceFuctionValue func, int param1, int param2)
		{
			int checkNum = 0;

			switch ((int)func.param[0])
			{
				case 0:
					checkNum = Container.hp;
					break;
				case 1:
					checkNum = Container.id;
					break;
				case 2:
					checkNum = Container.acquisition;
					break;
				case 3:
					checkNum = Container.limit;
					break;
				case 4:
					checkNum = Container.theOne.sozai[0];
					break;
				case 5:
					checkNum = Container.theOne.sozai[1];
					break;
				case 6:
					checkNum = Container.theOne.sozai[2];
					break;
				case 7:
					checkNum = Container.theOne.sozai[3];
					break;
				case 8:
					checkNum = Container.theOne.sozai[4];
					break;
				case 9:
					checkNum = param1;
					break;
				case 10:
					checkNum = param2;
					break;
			}


			if (checkNum > (int)func.param[1])
			{
				return func.nextFunct2;
			}

			return func.nextFunct;
		}
		/// <summary>
		/// Same value codes as CheckIntMinus, but nextFunct2 is taken only on equality.
		/// </summary>
		int CheckIntEqual(Piece Container, PieceFuctionValue func, int param1, int param2)
		{
			int checkNum = 0;

			switch ((int)func.param[0])
			{
				case 0:
					checkNum = Container.hp;
					break;
				case 1:
					checkNum = Container.id;
					break;
				case 2:
					checkNum = Container.acquisition;
					break;
				case 3:
					checkNum = Container.limit;
					break;
				case 4:
					checkNum = Container.theOne.sozai[0];
					break;
				case 5:
					checkNum = Container.theOne.sozai[1];
					break;
				case 6:
					checkNum = Container.theOne.sozai[2];
					break;
				case 7:
					checkNum = Container.theOne.sozai[3];
					break;
				case 8:
					checkNum = Container.theOne.sozai[4];
					break;
				case 9:
					checkNum = param1;
					break;
				case 10:
					checkNum = param2;
					break;
			}


			if (checkNum == (int)func.param[1])
			{
				return func.nextFunct2;
			}

			return func.nextFunct;
		}

		/// <summary>
		/// Spawns a gimmick with id tg[param[0]] under the grid's piece parent. It gets sprite
		/// param[1], the container's position offset by param[2], param[3] and param[4], id
		/// tg[param[5]] and score 0, and CheckTargetDie(true) is then called on it at once.
		/// </summary>
		void DummyTargetCheck(Piece Container, object[] param)
		{

			Piece comp = CreateGimmickAtOutOfRange(Container.tg[(int)param[0]], GridManager.create.GetPieceParent, 0, 0);
			if (comp)
			{
				comp.render.sprite = Container.mySprites[(int)param[1]];
				comp.transform.localPosition = Container.Position;
				comp.transform.localPosition += new Vector3((int)param[2], (int)param[3], (int)param[4]);
				comp.id = Container.tg[(int)param[5]];
				comp.score = 0;
				comp.CheckTargetDie(true);
			}
		}

		/// <summary>
		/// Writes param[1] into the field picked by param[0]; code 9 writes targetVal, and unknown
		/// codes change nothing.
		/// </summary>
		void SetInt(Piece Container, object[] param)
		{
			var setNum = (int)param[1];
			switch ((int)param[0])
			{
				case 0:
					Container.hp = setNum;
					break;
				case 1:
					Container.id = setNum;
					break;
				case 2:
					Container.acquisition = setNum;
					break;
				case 3:
					Container.limit = setNum;
					break;
				case 4:
					Container.theOne.sozai[0] = setNum;
					break;
				case 5:
					Container.theOne.sozai[1] = setNum;
					break;
				case 6:
					Container.theOne.sozai[2] = setNum;
					break;
				case 7:
					Container.theOne.sozai[3] = setNum;
					break;
				case 8:
					Container.theOne.sozai[4] = setNum;
					break;
				case 9:
					Container.targetVal = setNum;
					break;
			}
		}

		/// <summary>
		/// Calls RemoveFromList on the container and on each sub-piece; the subPiece list itself is
		/// left in place.
		/// </summary>
		void Remove(Piece Container)
		{
			Container.RemoveFromList();
			if (Container.theOne != null)
			{
				if (Container.theOne.subPiece != null)
				{
					foreach (Piece p in Container.theOne.subPiece)
					{
						p.RemoveFromList();
					}
				}
			}
		}

		void SetSituation(Piece Container, object[] param)
		{
			PieceSituation num = (PieceSituation)((int)param[0]);
		}
		/// <summary>
		/// Picks a random destination far out along one axis. A first coin flip picks whether x or
		/// y gets the large value, a second picks its sign, and the other axis gets a wide random
		/// value; z stays -2. param[0] is the duration in hundredths of a second.
		/// </summary>
		void FlyAway(Piece Container, object[] param)
		{

			Vector3 pos = new Vector3(0, 0, -2f);
			int moveX = 0;
			int moveY = 0;
			int randomNum = UnityEngine.Random.Range(0, 2);
			if (randomNum == 0)
			{
				randomNum = UnityEngine.Random.Range(0, 2);
				if (randomNum == 0)
				{
					moveX = UnityEngine.Random.Range(10, 14);
				}
				else
				{
					moveX = UnityEngine.Random.Range(-9, -13);
				}
				moveY = UnityEngine.Random.Range(-6, 14);
			}
			else
			{
				randomNum = UnityEngine.Random.Range(0, 2);
				if (randomNum == 0)
				{
					moveY = UnityEngine.Random.Range(10, 14);
				}
				else
				{
					moveY = UnityEngine.Random.Range(-10, -14);
				}
				moveX = UnityEngine.Random.Range(-8, 14);
			}

			pos.x = moveX;
			pos.y = moveY;

			int time = (int)param[0];
			Util.MoveToEase(Container, pos, time / 100f, -2f);
		}

		/// <summary>
		/// param[0] equal to 1 passes true to the boss child's Init; any other value passes false.
		/// </summary>
		void SetBossAnimator(Piece Container, object[] param)
		{
			var flg = (int)param[0] == 1 ? true : false;
			Container.bossChild.Init(Container.theOne, flg);
		}
		/// <summary>
		/// param[0] equal to 1 uses the 0.1f setting with false, and any other value uses 2f with
		/// true; both pass the current hp.
		/// </summary>
		void SetBossHp(Piece Container, object[] param)
		{
			var flg = (int)param[0] == 1 ? true : false;
			if (flg)
			{
				Container.bossChild.SetHp(Container.hp, 5f, 0.1f, false);
			}
			else
			{
				Container.bossChild.SetHp(Container.hp, 5f, 2f, true);
			}
		}

		/// <summary>
		/// The flag passed to Damage is the inverse of param[0] == 1.
		/// </summary>
		void BossDamage(Piece Container, object[] param)
		{
			var flg = (int)param[0] == 1 ? true : false;
			if (flg)
			{
				Container.bossChild.Damage(Container.hp, false);
			}
			else
			{
				Container.bossChild.Damage(Container.hp, true);
			}
		}
		/// <summary>
		/// Passes the state at tg[param[1]], the container, param[0] as given and the particle at
		/// pa[param[2]] to the manager's GimmickDamage.
		/// </summary>
		void GimmickDamage(Piece Container, object[] param)
		{
			GimmickDamage((PieceManager.PieceState)Container.tg[(int)param[1]], Container, (int)param[0], Container.pa[(int)param[2]]);
		}

		/// <summary>
		/// Spawns summon type 394 at the container's grid position offset by param[0] and param[1].
		/// The subPiece list is created on first use, and the new piece is added and given
		/// GimmickDamage(Container).
		/// </summary>
		void CreateSubPiece(Piece Container, object[] param)
		{
			Vector3 pos = Container.LastPos;
			pos.x += (int)param[0];
			pos.y += (int)param[1];
			Piece p = RegenGim((PieceManager.SummonType)394, pos, false);
			if (p)
			{
				if (Container.theOne.subPiece == null)
				{
					Container.theOne.subPiece = new System.Collections.Generic.List<Piece>();
				}
				Container.theOne.subPiece.Add(p);
				p.GimmickDamage(Container);
			}
		}

		/// <summary>
		/// The index comes from param[0], or from TakeValue(param[3]) when there are more than two
		/// parameters and param[2] is 1. An index at or past the list's count is ignored silently.
		/// </summary>
		void SetSubPieceSprite(Piece Container, object[] param)
		{
			int index = (int)param[0];
			if (param.Length > 2 && (int)param[2] == 1)
			{
				index = TakeValue(Container, (int)param[3]);
			}

			if (Container.theOne.subPiece != null)
			{
				if (Container.theOne.subPiece.Count > index)
				{
					Container.theOne.subPiece[index].render.sprite = Container.mySprites[(int)param[1]];
				}
			}
		}

		/// <summary>
		/// Moves the container and all its sub-pieces on the grid by (param[0], param[1]) over
		/// param[2] hundredths of a second. If any destination fails checkArea, nothing moves.
		/// </summary>
		void SubPieceMove(Piece Container, object[] param)
		{
			Vector3 pos;
			pos = new Vector3();
			pos.x = (int)param[0];
			pos.y = (int)param[1];
			int time = (int)param[2];
			float f = time / 100f;

			if (!checkArea(Container.LastPos + pos))
			{
				return;
			}

			if (Container.theOne.subPiece != null)
			{
				foreach (Piece p in Container.theOne.subPiece)
				{
					if (!checkArea(p.LastPos + pos))
					{
						return;
					}
				}
			}

			// For x of 0 or more, the container swaps first and then the sub-pieces in list order;
			// for negative x, the sub-pieces go in reverse order and the container last. The sign
			// of y does not change the order.
			if (pos.x >= 0)
			{

				SwapGimmickPiece(Container, Container.LastPos, Container.LastPos + pos, f);

				if (Container.theOne.subPiece != null)
				{
					foreach (Piece p in Container.theOne.subPiece)
					{
						SwapGimmickPiece(p, p.LastPos, p.LastPos + pos, f);
					}
				}
			}
			else
			{


				if (Container.theOne.subPiece != null)
				{
					int wtf = Container.theOne.subPiece.Count;
					for (int i = wtf - 1; i >= 0; i--)
					{
						Piece p = Container.theOne.subPiece[i];
						SwapGimmickPiece(p, p.LastPos, p.LastPos + pos, f);
					}
				}
				SwapGimmickPiece(Container, Container.LastPos, Container.LastPos + pos, f);

			}
			Container.WaitAndEndMoving(f);
		}

		/// <summary>
		/// Deletes the piece stored in theOne.tPiece by an earlier check step; param is not read.
		/// </summary>
		void DeletePiece(Piece Container, object[] param)
		{
			if (Container.theOne != null && Container.theOne.tPiece != null)
			{
				Container.theOne.tPiece.Delete();
			}
		}

		/// <summary>
		/// Looks at the cell offset by (param[1], param[2]) from the container's grid position.
		/// When it holds a piece in state tg[param[0]], notHit becomes true and nextFunct2 is
		/// chosen, and param[3] equal to 1 also stores that piece as tPiece.
		/// </summary>
		int CheckNearPieceState(Piece Container, PieceFuctionValue func)
		{
			bool notHit = false;

			PieceManager.PieceState state = (PieceManager.PieceState)Container.tg[(int)func.param[0]];

			Vector3 checkmass;
			checkmass = new Vector3();
			checkmass.x = (int)func.param[1];
			checkmass.y = (int)func.param[2];
			checkmass += Container.LastPos;
			if (checkArea(checkmass))
			{


				// Cells are indexed x * width + y, so with width 9, cell (2, 3) is 21.
				Piece checkResult = PieceMap[(int)checkmass.x * width + (int)checkmass.y];
				if (checkResult && checkResult.state == state)
				{
					notHit = true;


					if ((int)func.param[3] == 1)
					{
						Container.theOne.tPiece = checkResult;
					}
				}
			}


			//check near piece state
			if (notHit)
			{
				return func.nextFunct2;
			}

			return func.nextFunct;
		}


		/// <summary>
		/// Moves by (param[0], param[1]), or, when param[3] is 1 and a tPiece exists, by the
		/// distance from the container to tPiece. The container and each sub-piece get GoingTarget
		/// and ease by the same offset over param[2] hundredths of a second. Unlike SubPieceMove,
		/// it makes no area check and no grid swap.
		/// </summary>
		void PieceMoveOver(Piece Container, object[] param)
		{

			Vector3 pos;
			pos = new Vector3();
			pos.x = (int)param[0];
			pos.y = (int)param[1];
			int time = (int)param[2];
			float f = time / 100f;

			if ((int)param[3] == 1 && Container.theOne.tPiece)
			{
				Vector3 posDiff = Container.theOne.tPiece.Position;
				pos = posDiff - Container.Position;
			}

			Container.situation = PieceSituation.GoingTarget;
			Util.MoveToEase(Container, Container.Position + pos, f, -2f);
			if (Container.theOne.subPiece != null)
			{
				foreach (Piece p in Container.theOne.subPiece)
				{
					p.situation = PieceSituation.GoingTarget;
					Util.MoveToEase(p, p.Position + pos, f, -2f);
				}
			}
		}

		/// <summary>
		/// Asks GetRandomPiece for up to 81 pieces in state tg[param[0]]. The first non-null one
		/// means a hit (nextFunct2), and param[1] equal to 1 stores it as tPiece, so the stored
		/// target depends on that list's order.
		/// </summary>
		int CheckPieceState1(Piece Container, PieceFuctionValue func)
		{
			bool notHit = false;
			PieceManager.PieceState state = (PieceManager.PieceState)Container.tg[(int)func.param[0]];

			System.Collections.Generic.List<Piece> stateMaseList = GetRandomPiece(state, 81, false);

			foreach (Piece p in stateMaseList)
			{
				if (p)
				{
					notHit = true;

					if ((int)func.param[1] == 1)
					{
						Container.theOne.tPiece = p;
					}
					break;
				}
			}

			if (notHit)
			{
				return func.nextFunct2;
			}

			return func.nextFunct;
		}

		/// <summary>
		/// Subtracts param[1] from the field picked by param[0] (codes 0 to 8 as in SetInt); other
		/// codes change nothing.
		/// </summary>
		void SetIntMinus(Piece Container, object[] param)
		{
			var setNum = (int)param[1];
			switch ((int)param[0])
			{
				case 0:
					Container.hp -= setNum;
					break;
				case 1:
					Container.id -= setNum;
					break;
				case 2:
					Container.acquisition -= setNum;
					break;
				case 3:
					Container.limit -= setNum;
					break;
				case 4:
					Container.theOne.sozai[0] -= setNum;
					break;
				case 5:
					Container.theOne.sozai[1] -= setNum;
					break;
				case 6:
					Container.theOne.sozai[2] -= setNum;
					break;
				case 7:
					Container.theOne.sozai[3] -= setNum;
					break;
				case 8:
					Container.theOne.sozai[4] -= setNum;
					break;
			}
		}

		/// <summary>
		/// Adds param[1] to the field picked by param[0] (codes 0 to 8 as in SetInt); other codes
		/// change nothing.
		/// </summary>
		void SetIntPlus(Piece Container, object[] param)
		{
			var setNum = (int)param[1];
			switch ((int)param[0])
			{
				case 0:
					Container.hp += setNum;
					break;
				case 1:
					Container.id += setNum;
					break;
				case 2:
					Container.acquisition += setNum;
					break;
				case 3:
					Container.limit += setNum;
					break;
				case 4:
					Container.theOne.sozai[0] += setNum;
					break;
				case 5:
					Container.theOne.sozai[1] += setNum;
					break;
				case 6:
					Container.theOne.sozai[2] += setNum;
					break;
				case 7:
					Container.theOne.sozai[3] += setNum;
					break;
				case 8:
					Container.theOne.sozai[4] += setNum;
					break;
			}
		}


		/// <summary>
		/// Each axis offset is 0 unless its flag is 1. With param {1, 0, 2, x} and acquisition 3,
		/// movedX is 3 and movedY is 0. The gimmick, type 394, is parented to the container's
		/// animator and joins the subPiece list the same way as in CreateSubPiece.
		/// </summary>
		void CreateGimmickAtOutOfRange(Piece Container, object[] param)
		{
			int movedX = 0;
			int movedY = 0;
			if ((int)param[0] == 1)
			{
				movedX = TakeValue(Container, (int)param[2]);
			}
			if ((int)param[1] == 1)
			{
				movedY = TakeValue(Container, (int)param[3]);
			}

			Piece p = CreateGimmickAtOutOfRange(394, Container.animator.transform, movedX, movedY);

			if (p)
			{
				if (Container.theOne.subPiece == null)
				{
					Container.theOne.subPiece = new System.Collections.Generic.List<Piece>();
				}
				Container.theOne.subPiece.Add(p);
				p.GimmickDamage(Container);
			}
		}

		/// <summary>
		/// Works like CheckNearPieceState, but each offset axis is read from a container field
		/// through TakeValue when its flag is set, and param[5] controls storing tPiece. Each call
		/// logs the checked position and the result as warnings.
		/// </summary>
		int CheckNearPieceStateComplex(Piece Container, PieceFuctionValue func)
		{
			bool notHit = false;

			PieceManager.PieceState state = (PieceManager.PieceState)Container.tg[(int)func.param[0]];

			Vector3 checkmass = new Vector3(0, 0, 0);

			if ((int)func.param[1] == 1)
			{
				checkmass.x = TakeValue(Container, (int)func.param[3]);
			}
			if ((int)func.param[2] == 1)
			{
				checkmass.y = TakeValue(Container, (int)func.param[4]);
			}
			checkmass += Container.LastPos;

			Debug.LogWarning("check pos : " + checkmass + " container acqui " + Container.acquisition);
			if (checkArea(checkmass))
			{
				Piece checkResult = PieceMap[(int)checkmass.x * width + (int)checkmass.y];
				if (checkResult && checkResult.state == state)
				{
					notHit = true;


					if ((int)func.param[5] == 1)
					{
						Container.theOne.tPiece = checkResult;
					}
				}
			}

			Debug.LogWarning("check  : " + notHit);
			//check near piece state
			if (notHit)
			{
				return func.nextFunct2;
			}

			return func.nextFunct;
		}
	}
}
