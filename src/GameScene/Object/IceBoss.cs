/*
 * Boss gimmick driven by Hp and by a skill-wait counter in sozai[4]. Every damage path funnels
 * into the private Damage, which lowers Hp by one, updates the boss meter through bossChild and,
 * at certain Hp values, starts an animation, a weather change or a four-turn skill block.
 * SkillWait sets sozai[4]. While it is positive EndOfTurn only counts it down; otherwise EndOfTurn
 * ticks the block timer and starts MakiMove, which moves the boss one cell and then plays its
 * animation. The boss is removed through GimDelete when Hp reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;
using System;

namespace GameScene.Object
{
    /// <summary>
    /// アラキダ君
    /// </summary>
    public class IceBoss : Gimmick
    {	
        /// <summary>
        /// スキル表示位置
        /// </summary>
        private Transform[] skillPosition = new Transform[4];

        /// <summary>
        /// ブロックまでの残りターン
        /// </summary>
        private int blockTurn;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // Marks the container as a boss, which Hotel checks before building on a cell.
            // Particles 9 and 56 are loaded here, and 56 is the one GimDelete uses on death.
            Container.isBoss = true;
            PieceManager.action.LoadParticle(9);
            PieceManager.action.LoadParticle(56);
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5f, 0.1f);

            GameObject numberArea = PieceManager.action.numberSkill;
            for(int i=0;i<4;i++)
            {
                // Caches the first four children of the skill number area; Damage spawns a block
                // particle on each of them when Hp reaches 20.
                skillPosition[i] = PieceManager.action.numberSkill.gameObject.transform.GetChild(i).gameObject.transform;
            }

        }

        /// <summary>
        ///ボスとして強制ターン以内にダメージを受け1か月経過
        /// </summary>
        public override void SkillWait(int round)
        {
            // Example: round 2 sets sozai[4] to 2. The next EndOfTurn leaves 1 and returns, the
            // one after reaches 0 and restores the idle state, and the third resumes movement.
            sozai[4] = round;
            Debug.Log("スキルWait");
            bossChild.SkillWait(2);
        }

        /// <summary>
        /// 攻撃受けた時（ギミック強制消し+スキルでボスがダメージ受けた時ブロックやメーターも削る）
        /// </summary>
        /// <param name="piece">ギミック</param>
        public override void GimmickDamage(Piece piece)
        {
            Damage();
        }

        /// <summary>
        /// ギミック強制削除+スキルでボスがダメージ受けた時ブロックやメーターも削る
        /// </summary>
        public override void SkillDamage()
        {

            Damage();
        }

        /// <summary>
        /// マッチダメージ
        /// </summary>
        /// <param name="matchX"></param>
        /// <param name="matchY"></param>
        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }

        /// <summary>
        /// ボスとして由来する消しダメージ
        /// </summary>
        /// <param name="powerState"></param>
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        /// <summary>
        /// ターン開始時の処理
        /// </summary>
        public override void BeginOfTurn()
        {
        }

        /// <summary>
        /// ターン終了時に行動
        /// </summary>
        public override void EndOfTurn()
        {
            //スキルのターンの場合
            if (sozai[4] > 0)
            {
                sozai[4]--;
                if (sozai[4] < 0)
                {
                    sozai[4] = 0;
                }

                if(sozai[4] != 0)
                {
                    return;
                }	
                DamageIdleReturn();
            }
            //スキルのターン終了
            else
            {
                //block解消
                if( blockTurn > 0 )
                {
                    // Example: at Hp 20 blockTurn becomes 4, so the skill block lifts at the
                    // fourth end of turn spent outside a skill wait.
                    blockTurn--;
                    if( blockTurn <= 0 )
                    {
                        SkillManager.skillMana.block = false;
                    }
                }
                Container.runCortian (MakiMove);
            }
        }

        /// <summary>
        /// ボスとして扱うので一旦すべてのダメージをボスのダメージに変更
        /// </summary>
        private void Damage()
        {
            Hp -= 1;
            // Passing true shows the hit state; DamageIdleReturn passes false to go back to idle.
            bossChild.Damage(Hp, true);
            Debug.Log("Arakida Hp" + Hp);

            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit);

            // The dead guard stops a second GimDelete; the dying call still carries on to the
            // checks below.
            if (Hp <= 0)
            {
                if (dead) return;
                dead = true;
                bossChild.SetHp(Hp, 5f,0.1f);
                GimDelete(Id, true, 56);
            }

            // During a skill wait the boss keeps its hit state and the Hp thresholds are skipped,
            // so a threshold passed then does not fire later.
            if (sozai[4] > 0) return;

            DamageIdleReturn();

            // Only exact Hp values fire: 20 starts the skill block, 15 and 7 change the weather,
            // 10 runs bossSkill 1 (Skill2) and 3 runs bossSkill 2 (Skill3).
            if (Hp == 10)
            {
                BossAnimation(1,1);
            }
            else if(Hp == 3)
            {
                BossAnimation(2,1);
            }else if(Hp ==15 || Hp==7)
            {
                PieceManager.action.SetTenki(2);
            }
            else if(Hp == 20)
            {
                blockTurn = 4;
                for (int i = 0; i < 4; i++)
                {
                    PieceManager.action.InstantiateParticle(new Vector2(0f, 0f), 59, 0f, skillPosition[i]);
                }
                SkillManager.skillMana.block = true;

            }

        }

        private void Skill1()
        {
            int range = 1;
            Vector3 pos = LastPos;
            int posX = (int)pos.x;
            int poxY = (int)LastPos.y;

            // Visits the 3 by 3 square around the boss, skipping its own cell and anything outside
            // 0 to Witdh - 1 on either axis, and turns each occupied cell into piece data 244.
            for (int spaceX = posX - range; spaceX <= posX + range; spaceX++)
            {
                for (int spaceY = poxY - range; spaceY <= poxY + range; spaceY++)
                {
                    if (spaceX == posX && spaceY == poxY) continue;
                    if (spaceX < 0 || spaceX >= Witdh ||
                    spaceY < 0 || spaceY >= Witdh) continue;

                   Piece gim = PieceManager.PieceMap[spaceX * Witdh + spaceY];
                    if (gim)
                    {
                        gim.ChooseClass(gim.Position, PieceDataManager.GetPieceData(244), false, false);
                    }

                }
            }
        }
        private void Skill2()
        {
            int range = 1;
            Vector3 pos = LastPos;
            int posX = (int)pos.x;
            int poxY = (int)LastPos.y;

            // Uses the same square walk as Skill1, but occupied cells become piece data 245.
            for (int spaceX = posX - range; spaceX <= posX + range; spaceX++)
            {
                for (int spaceY = poxY - range; spaceY <= poxY + range; spaceY++)
                {
                    if (spaceX == posX && spaceY == poxY) continue;
                    if (spaceX < 0 || spaceX >= Witdh ||
                    spaceY < 0 || spaceY >= Witdh) continue;

                    Piece gim = PieceManager.PieceMap[spaceX * Witdh + spaceY];
                    if (gim)
                    {
                        gim.ChooseClass(gim.Position, PieceDataManager.GetPieceData(245), false, false);
                    }

                }
            }
        }

        private void Skill3( int num)
        {
        }

        /// <summary>
        /// 通常状態への戻し処理
        /// </summary>
        private void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }


        /// <summary>
        /// マキマキのアニメーション用
        /// </summary>
        /// <param name="skill">Skill.</param>
        /// <param name="num">Number.</param>
        private void BossAnimation(int skill = 0, int num = 1)
		{
            
			// The chosen skill is kept in fields because the coroutine reads it after runCortian
			// starts it.
			bossSkill = skill;
			bossNum = num;
			Container.runCortian (BossAnimationStart);
		}

		IEnumerator BossAnimationStart()
		{
            // Situation is set to Action for the animation and set back to Ready at the end only
            // if nothing else changed it in the meantime.
            Situation = PieceManager.PieceSituation.Action;

			bossChild.ChildTrigger ();
			yield return new WaitForSeconds(0.9f);

            PlaySound(0, 0);

             // bossSkill 0 runs Skill1, 1 runs Skill2 and 2 runs Skill3; any other value, such as
             // 3 from MakiMove, only plays the trigger and the sound.
             if (bossSkill == 0)
			{
                Skill1();

            }
            if (bossSkill == 1)
			{
                Skill2();
            }
            if (bossSkill == 2)
			{
                Skill3(bossNum);
			}
			yield return new WaitForSeconds(0.15f);
			if (Situation == PieceManager.PieceSituation.Action) {
				Situation = PieceManager.PieceSituation.Ready;
			}
		}

		/// <summary>
		/// 周囲のランダムな位置へ移動する
		/// </summary>
		IEnumerator MakiMove()
		{
            Situation = PieceManager.PieceSituation.Moving;
            int cnt = 0;
			while (cnt < 1) {
				// Asks for a random nearby cell with no gimmick; nilVector3 means there is none,
				// which ends the loop without a move.
				Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly (LastPos, true);
				if (nextPos != PieceManager.nilVector3) {
					PieceManager.gimSwapTime = 0.1f;
                    Piece gim = PieceManager.PieceMap[(int)nextPos.x * Witdh + (int)nextPos.y];
						// An empty cell or one holding a drop piece is taken, and the drop piece
						// is deleted first; any other occupant makes the loop ask again without
						// counting.
						if(!gim||gim&&gim.drop)
						{
						if (gim)
						{
							gim.Delete();
						}
						    PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
						}else
						{
							continue;
						}

					cnt++;
					// cnt stops the loop after one successful move, and the 0.42 second wait
					// covers the 0.4 second swap.
					yield return new WaitForSeconds (0.42f);
					} else {
					break;
				}

			}
			if (Situation == PieceManager.PieceSituation.Moving) {
				Situation = PieceManager.PieceSituation.Ready;
			}
			BossAnimation (3,2);
		}
	}
}
