/*
 * Boss gimmick whose Hp is reported to bossChild. Each EndOfTurn either counts down a skill freeze
 * held in sozai[4], or moves the boss up to two cells. On every other such move it also plays an
 * attack animation whose event 8003 turns random normal pieces into fashion pieces. Every damage
 * kind takes one Hp, and at zero the boss is removed through GimDelete.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using System.Collections;
    using UnityEngine;

    public class FashionMonster : Gimmick
    {
        private bool skill0;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            this.Container.isBoss = true;
            this.bossChild.Init(this, true);
            this.bossChild.SetHp(this.Hp, 5, 0.1f); //開始時だけ演出初期化処理
        }

        public override void SkillWait(int round)
        {
            // There is no +1 here because EndOfTurn decrements and checks in the same call, so
            // round 2 freezes the boss for two end-of-turns.
            this.sozai[4] = round;
            Debug.Log("スキルWait");
            this.bossChild.SkillWait(2);
        }

        public override void SkillDamage()
        {
            this.Damage();
        }

        public override void SkillDamage(int num)
        {
            // Removes num - 1 here and the last point in Damage; for example, Hp 10 with num 4
            // leaves 7.
            this.Hp = (this.Hp - num + 1);
            this.Damage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.Damage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            this.Damage();
        }

        public override void Damage(int matchX, int matchY)
        {
            this.Damage();
        }

        public override void BeginOfTurn()
        {
            return;
        }

        public override void EndOfTurn()
        {
            if (this.sozai[4] > 0)
            {
                this.sozai[4]--;

                if (this.sozai[4] < 0)
                {
                    this.sozai[4] = 0;
                }

                if (this.sozai[4] != 0)
                {
                    return;
                }

                // When the freeze runs out, DamageIdleReturn passes the current Hp to bossChild.
                this.DamageIdleReturn();
            }
            else
            {
                // skill0 flips on every unfrozen turn, so starting from false the attack plays on
                // the first, third, fifth and later moving turns.
                if (this.skill0)
                {
                    this.skill0 = false;
                }
                else
                {
                    this.skill0 = true;
                }

                this.Container.runCortian(this.MiyaseMove);
            }
        }

        private void Damage()
        {
            this.Hp -= 1;
            this.bossChild.Damage(this.Hp, true);
            this.PlaySound(0, 0);
            if (this.Hp <= 0)
            {
                // The dead guard keeps GimDelete from running again if Hp drops further.
                if (this.dead)
                {
                    return;
                }

                this.dead = true;
                this.bossChild.SetHp(this.Hp, 5, 0.1f);
                this.GimDelete(this.Id, true, 56);
                return;
            }
            AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_hit);

            // While frozen, hits do not call DamageIdleReturn; that waits for the freeze to end.
            if (this.sozai[4] > 0)
            {
                return;
            }
            this.DamageIdleReturn();
        }

        private IEnumerator MiyaseMove()
        {
            this.Situation = PieceManager.PieceSituation.Moving;
            
            var p = 0;
            // p counts only completed swaps; the loop stops early when no free neighbour exists.
            while (p < 2)
            {
                var nextPos =
                    PieceManager.getAroundNoGimmickSpaceRandomly(this.LastPos, true);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    var gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
                    // A neighbour whose piece is present and not dropping is skipped, and another
                    // random cell is tried without counting a step.
                    if (!gim || gim &&
                        gim.drop)
                    {
                        PieceManager.SwapGimmickPiece(this.Container, this.Position, nextPos, 0.4f);
                    }
                    else
                    {
                        continue;
                    }

                    p++;
                    // Waits slightly longer than the 0.4-second swap before the next step.
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }

            // Only resets when still Moving, so a state set elsewhere during the walk is kept.
            if (this.Situation == PieceManager.PieceSituation.Moving)
            {
                this.Situation = PieceManager.PieceSituation.Ready;
            }

            if (this.skill0)
            {
                this.BossAnimation();
            }
        }

        private void RandomFashonPiece()
        {
            this.PlaySound(1, 1);
            var obs = PieceManager.GetRandomPiece(PieceManager.PieceState.normal, 3, true, 6);
            // The particle plays only if at least one piece was picked.
            if (obs.Count > 0)
            {
                PieceManager.action.InstantiateParticle(this.Position, 214);
            }

            for (var i = 0; i < obs.Count; ++i)
            {
                if (obs[i])
                {
                    obs[i].ChangeState(PieceManager.PieceState.fashion_piece, 1);
                    obs[i].RuleCheck();
                }
            }
        }

        private void DamageIdleReturn()
        {
            this.bossChild.Damage(this.Hp);
        }

        private void BossAnimation()
        {
            this.Situation = PieceManager.PieceSituation.Action;
            this.bossChild.ChildTrigger();
        }

        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                this.RandomFashonPiece();
                // Ends the Action state set by BossAnimation once the pieces are changed.
                if (this.Situation == PieceManager.PieceSituation.Action)
                {
                    this.Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }
    }
}
