/*
 * Runs a flame boss whose HP display and animation go through bossChild. Every damage path calls
 * Damage1. At the end of a turn, an unstunned boss runs ImameMove: one hop into a random neighbour
 * with no gimmick, destroying the piece there, a board refill, and absorbing adjacent flame pieces
 * as HP. It then enters the Action state and triggers the child animation. Animation event 8003
 * turns two normal pieces into piece data 161 and returns the boss to Ready. While stunned, the
 * sozai[4] countdown runs instead, and DamageIdleReturn is called when it reaches zero.
 */
using System.Collections;
using GameScene.Manager;
using UnityEngine;
namespace GameScene.Object
{

    /// <summary>
    /// フレイムボス
    /// </summary>
    public class BossFlame : Gimmick
    {
        int randomY, randomX;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isBoss = true;
            Render.sprite = null;
            mySprites[0] = null;
            PieceManager.action.InstantiateParticle(Position, 195, -1f, Animator.transform);
            // Preloads particles that spawn later. 56 is used by GimDelete on death and 80 by hops
            // and by Flame.
            PieceManager.action.LoadParticle(9);
            PieceManager.action.LoadParticle(56);
            PieceManager.action.LoadParticle(80);
            bossChild.Init(this,true);
            bossChild.SetHp(Hp, 5f, 0.1f);
            
        }

        public override void SkillWait(int round)
        {
            sozai[4] = round;
            Debug.Log("スキルWait");

            bossChild.SkillWait(2);
        }


        public override void SkillDamage()
        {
            Damage1();
        }
        public override void SkillDamage(int num)
        {
            // Takes off num - 1 so that Damage1's own decrement makes the total num.
            Hp = Hp - num + 1;
            Damage1();

        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage1();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            Damage1();
        }

        public override void Damage(int matchX, int matchY)
        {
            Damage1();
        }

        public override void BeginOfTurn()
        {

        }

        public override void EndOfTurn()
        {
            if (sozai[4] > 0)
            {
                sozai[4]--;

                if (sozai[4] < 0)
                {
                    sozai[4] = 0;
                }

                if (sozai[4] != 0)
                {
                    return;
                }
                else
                {
                    DamageIdleReturn();
                }
            }
            else
            {
                Container.runCortian(ImameMove);
            }

        }

        void Damage1()
        {
            Hp -= 1;
            PlaySound(0,0);

            bossChild.Damage(Hp,false);
            Debug.Log("Imame Hp" + Hp);
            if (Hp <= 0)
            {

                // dead keeps the death handling from running twice. The hit particle below still
                // spawns on every call.
                if (dead) { return; }
                dead = true;

                bossChild.SetHp(Hp, 0.7f, 0.7f);
                GimDelete(Id,true, 56);
            }

            PieceManager.action.InstantiateParticle(Position, 78, -5f);

        }

        IEnumerator ImameMove()
        {
            Situation = PieceManager.PieceSituation.Moving;
            int i = 0;
            // The loop finishes after a single successful hop. A failed check repeats the random
            // pick.
            while (i < 1)
            {
                Vector3 target = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos,true);

                if (target != PieceManager.nilVector3)//移動できる時
                {
                    PieceManager.gimSwapTime = 0.1f;
                    // Waits before clearing the target cell, so the destroy happens partway into
                    // the hop.
                    yield return new WaitForSeconds(PieceManager.gimSwapTime);
                    if (PieceManager.PieceMap[(int)(target.x * Grid.Width + target.y)])
                    {
                        // Whatever sits in the chosen cell is destroyed first, with particle 80,
                        // so the boss moves into the cleared cell.
                        PieceManager.PieceMap[(int)(target.x * Grid.Width + target.y)].Destory(false, false,false,true);
                        PieceManager.action.InstantiateParticle(target, 80, -5f);
                    }

                    var c = PieceManager.PieceMap[(int)target.x * Grid.Width + (int)target.y];
                    // The cell is read again after the destroy. Only an empty or dropping cell is
                    // swapped into, and any other result retries.
                    if (!c || (c && c.drop))
                    {

                        //入れ替えます

                        PieceManager.SwapGimmickPiece(Container, Position, target,0.01f);
                    }else
                    {
                        continue;
                    }

                    i++;
                    yield return new WaitForSeconds(0.02f);
                    PlaySound(0,2);
                    yield return new WaitForSeconds(0.42f);
                }else
                {
                    break;
                }
            }

            // Refills the board before counting flames, so new pieces next to the boss are
            // included.
            PieceManager.action.DropPiece(0.38f);
            checkFlame();
            yield return  new WaitForSeconds(0.2f);
            BossAnimation();
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }

        }


        void checkFlame()
        {
            int flameCount = 0;
            // Every flame piece around LastPos is damaged and adds one HP. Two adjacent flames
            // raise HP by 2.
            var flamePieces = PieceManager.GetNearPieceAll(LastPos, PieceManager.PieceState.flame,false);
            for (int i = 0; i < flamePieces.Count; i++)
            {
                    flameCount++;
                flamePieces[i].GimmickDamage(Container);
            }

            if (flameCount > 0)
            {
                Hp += flameCount;
                PlaySound(0, 1);
                bossChild.SetHp(Hp,0.7f,0.7f);
            }
        }
        void Flame(int x)
        {
            // Picks x random normal pieces to turn into data 161. AnimCallFunc passes 2.
            var pie = PieceManager.GetRandomPiece(PieceManager.PieceState.normal, x,true,6);
            for (int i = 0; i < pie.Count; i++)
            {
                if (pie[i])
                {
                    pie[i].ChooseClass(pie[i].Position, PieceDataManager.GetPieceData(161), false,false);
                    PieceManager.action.InstantiateParticle(pie[i].Position, 80, -5f);
                    
                }
            }
        }

        void DamageIdleReturn()
        {
            bossChild.Damage(Hp,true);
        }

        void BossAnimation()
        {
            // Action holds the boss busy until animation event 8003 sets it back to Ready.
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }

        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                Flame(2);
                if(Situation == PieceManager.PieceSituation.Action)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }
    }
}
