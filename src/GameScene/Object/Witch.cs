/*
 * Boss gimmick whose hp is shown through bossChild. Each hit removes one Hp, and once it falls to
 * 20, 15 and 10 Hp a flame, a spirit and a ghost piece are summoned once each. On every second
 * turn while awake it jumps onto a random normal piece, and BossAnimation then triggers the
 * animator. BossJump.EndAnim calls back AnimCallFunc(8003), which summons a random creature and
 * returns the situation to Ready. sozai[4] holds the sleep turns left, set by SkillWait.
 */
namespace GameScene.Object {
	using UnityEngine;
	using GameScene.Manager;
	using GameScene.Utility;
	using System.Collections;
	//魔女
	public class Witch : Gimmick {
		static private UnityEngine.AudioClip[] se = new AudioClip[3];
		private string[] audioClipFiles = new string[] { "witch1_puzzlese", "witch2_puzzlese", "witch3_puzzlese" };
		static private bool SELoad = false;

		int turn = 0;
		bool hono = false;
		bool bake = false;
		bool spirit = false;
		bool witch = false;

		override public void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data) {
			Container.isBoss = true;
			PieceManager.action.LoadParticle(56);
			PieceManager.action.LoadParticle(99);
			PieceManager.action.LoadParticle(100);
			// bossChild is initialised before SetHp so that the number display exists when the hp
			// is first drawn.
			bossChild.Init(this);
			bossChild.SetHp(Hp);
		}
		override public void SkillWait(int round) {
			sozai[4] = round;
			Debug.Log("スキルWait");
			bossChild.SkillWait();
		}
		override public void SkillDamage() {
			Damage1();
		}
		override public void SkillDamage(int num) {
			// Damage1 subtracts one more, so the net loss is num: Hp 20 with num 3 goes to 18,
			// then to 17.
			Hp -= num;
			Hp += 1;
			Damage1();
		}

		override public void PowerDamage(PieceManager.PieceState powerState) {
			Damage1();
		}
		override public void GimmickDamage(Piece gim = null) {
			Damage1();
		}
		override public void Damage(int matchX, int matchY) {
			Damage1();
		}
		override public void BeginOfTurn() {
		}
		override public void EndOfTurn() {
			// While asleep, a turn only counts the sleep down and turn is not advanced. When the
			// count reaches zero, bossChild restores the sprite and ends the sleep.
			if (sozai[4] > 0) {
				sozai[4]--;
				if (sozai[4] < 0) {
					sozai[4] = 0;
				}
				if (sozai[4] == 0) {
					DamageIdleReturn();
				}
				return;
			}
			// The boss jumps on every second awake turn: turn goes to 1, then to 2, which resets
			// it to 0 and starts ImameMove.
			turn++;
			if (turn >= 2) {
				turn = 0;
				Container.runCortian(ImameMove);
			}
		}
		void Damage1() {
			Hp -= 1;
			// The shake plays for every hit, including the final one.
			bossChild.Damage(Hp, true);
			Debug.Log("Imame Hp" + Hp);
			if (Hp <= 0) {
				// This guards against a second death when more hits land after Hp reaches zero.
				// After the death, the hit sound and the threshold checks are skipped.
				if (dead) {
					return;
				}
				dead = true;
				bossChild.SetHp(Hp);
				PlaySound(0, 2);
				GimDelete(Id, true, 56);
				return;
			}
			PlaySound(0, 0);
			// No summons happen while asleep, and the flags stay unset, so the threshold summons
			// fire on the first hit after waking.
			if (sozai[4] > 0) {
				return;
			}
			// The checks are independent, so one call can start several summons: a SkillDamage
			// that drops Hp to 10 with no flags set summons flame, spirit and ghost together.
			if (Hp <= 20 && hono == false) {
				hono = true;
				Skill2(2, PieceManager.SummonType.flame);
			}
			if (Hp <= 15 && spirit == false) {
				spirit = true;
				Skill2(3, PieceManager.SummonType.spirit_1);
			}
			if (Hp <= 10 && bake == false) {
				// witch defers one more summon, a witch piece, to the next AnimCallFunc(8003).
				witch = true;
				bake = true;
				Skill2(1, PieceManager.SummonType.ghost);
			}
			DamageIdleReturn();
		}
		IEnumerator ImameMove() {
			Situation = PieceManager.PieceSituation.Moving;
			// Visits every board index in random order; index i is the cell (i / 9, i % 9), so 40
			// is (4, 4).
			int[] map = RandomManager.GetRandom(Grid.Width * Grid.Height);
			for (int i = 0; i < map.Length; i++) {
				Piece piece = PieceManager.PieceMap[map[i]];
				Vector3 nextPos = new Vector3(map[i] / 9, map[i] % 9);
				// Only the first normal usual piece found is replaced: it is destroyed, the boss
				// is swapped into its cell and the loop ends. Pieces of other classes are skipped.
				if (piece && piece.State == PieceManager.PieceState.normal) {
					PieceManager.gimSwapTime = 0.1f;
					yield return new WaitForSeconds(PieceManager.gimSwapTime);
					if (piece && piece.pieceClass == PieceManager.PieceClass.UsualPiece) {
						piece.Destory(false, false, false, true);
						PieceManager.action.InstantiateParticle(nextPos, 100, -5);
						PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.01f);
					} else {
						continue;
					}
					Position = nextPos;
					yield return new WaitForSeconds(0.02f);
					break;
				}
			}
			// Pieces drop to fill gaps before the boss animation starts, and Situation goes back
			// to Ready only if nothing else has changed it meanwhile.
			PieceManager.action.DropPiece(0.38f);
			yield return new WaitForSeconds(0.2f);
			Container.runCortian(BossAnimation);
			if (Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
		}
		private void Skill1(int num = 1) {
			PlaySound(0, 1);
			int[] tiles = RandomManager.GetRandom(Grid.Width * Grid.Height);
			for (int i = 0; i < tiles.Length; i++) {
				// Indices with i % 9 above 6 are skipped, so summons only land where the second
				// coordinate is 0 to 6.
				if (tiles[i] % 9 > 6) { continue; }
				int x = tiles[i] / 9;
				Piece piece = PieceManager.PieceMap[tiles[i]];
				if (piece) {
					Summon(tiles[i]);
					PieceManager.action.InstantiateParticle(piece.Position, 99, -5);
					break;
				}
			}
		}
		private void Skill2(int num = 1, PieceManager.SummonType GType = PieceManager.SummonType.flame) {
			PlaySound(0, 1);
			int[] tiles = RandomManager.GetRandom(Grid.Width * Grid.Height);
			for (int i = 0; i < tiles.Length; i++) {
				if (tiles[i] % 9 > 6) { continue; }
				Piece piece = PieceManager.PieceMap[tiles[i]];
				// Only Ready pieces of class 0 are converted, and only one per call.
				if (piece && (int)piece.pieceClass == 0 && piece.situation == PieceManager.PieceSituation.Ready) {
					Piece pieceTarget = PieceManager.PieceMap[tiles[i]];
					// A spirit request is replaced by a random spirit type before conversion.
					if (GType == PieceManager.SummonType.spirit_1 || GType == PieceManager.SummonType.spirit_2 || GType == PieceManager.SummonType.spirit_3) {
						GType = RandomSpirit();
					}
					Debug.LogError("GTYPE =" + (int)GType);
					pieceTarget.ChooseClass(pieceTarget.Position, PieceDataManager.GetPieceData((int)GType), false);
					PieceManager.action.InstantiateParticle(Position, 99, -5);
					break;
				}
			}
		}
		private void Summon(int pos) {
			// Integer Random.Range excludes the upper bound, so x is 0 to 6. spirit_1 covers both
			// 3 and 5, which gives it two chances in seven.
			int x = Random.Range(0, 7);
			PieceManager.SummonType GType = PieceManager.SummonType.flame;
			int h = pos / 9;
			int w = pos % 9;
			Piece target;
			switch (x) {
				case 0:
					GType = PieceManager.SummonType.koumori;
					break;
				case 1:
					GType = PieceManager.SummonType.bones_1;
					break;
				case 2:
					GType = PieceManager.SummonType.pumpkin;
					break;
				case 3:
					GType = PieceManager.SummonType.spirit_1;
					break;
				case 4:
					GType = PieceManager.SummonType.spirit_2;
					break;
				case 5:
					GType = PieceManager.SummonType.spirit_1;
					break;
				case 6:
					GType = PieceManager.SummonType.ghost;
					break;
			}
			PlaySound(0, 0);
			target = PieceManager.PieceMap[h * Grid.Width + w];
			Debug.LogError("GIMTYPE=" + GType);
			// A witch piece is not converted, so a summon that lands on one is dropped.
			if (target.state != PieceManager.PieceState.witch) {
				target.ChooseClass(target.Position, PieceDataManager.GetPieceData((int)GType), false);
			} else {
				Debug.LogError("~~~~~~~~~~~~~~~~~WITCH AUTODESTROY~~~~~~~~~~~~~~~~~~~~");
			}
		}

		private PieceManager.SummonType RandomSpirit() {
			// Three of the four outcomes give spirit_1 and one gives spirit_2.
			int x = Random.Range(0, 4);
			switch (x) {
				case 0: return PieceManager.SummonType.spirit_1;
				case 1: return PieceManager.SummonType.spirit_1;
				case 2: return PieceManager.SummonType.spirit_2;
			}
			return PieceManager.SummonType.spirit_1;
		}

		private void DamageIdleReturn() {
			bossChild.Damage(Hp, false);
		}
		IEnumerator BossAnimation() {
			// The Action state holds the boss while the animation runs; AnimCallFunc(8003) sets it
			// back to Ready.
			Situation = PieceManager.PieceSituation.Action;
			yield return new WaitForSeconds(0.2f);
			bossChild.ChildTrigger();
		}
		public override void AnimCallFunc(int param) {
			// Runs once per boss action: one random summon, plus a witch summon when Damage1 has
			// crossed 10 Hp.
			if (param == 8003) {
				Skill1();
				if (witch) {
					witch = false;
					Skill2(1, PieceManager.SummonType.witch);
				}
				if (Situation == PieceManager.PieceSituation.Action) {
					Situation = PieceManager.PieceSituation.Ready;
				}
			}
		}
	}
}
