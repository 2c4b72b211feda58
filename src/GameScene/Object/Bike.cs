/*
 * Runs a bike gimmick that gets pushed away from a neighbouring match and slides in a straight
 * line, then damages the pieces along the path it left. Damage calls CannonActive, which stores
 * the direction in BikeMove and starts the BikeRun coroutine. At the end of each turn, MoveThunder
 * also makes up to two random hops into neighbouring cells that hold no gimmick. Both motions set
 * Situation to Moving, and Damage and EndOfTurn do nothing while it is set. An animation event
 * with parameter 99 calls AnimCallFunc, which writes the bike into PieceMap at LastPos, handles
 * the cell's previous occupant, stops the particle and refills the board.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Utility;


namespace GameScene.Object
{

    public class Bike : Gimmick
    {

        private bool endoft;
        Vector3 BikeMove;
        /// <summary>
        /// Starts at Position after init and is overwritten by CannonActive with the cell one step
        /// along the push direction.
        /// </summary>
        Vector3 nextPos=new Vector3(0,0);

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(AnimatorId.Bike);
            // The particle is parented to the animator transform so it follows the bike, and it is
            // stopped at once so it plays only while the bike moves.
            var par = PieceManager.action.InstantiateParticle(Position, Pa[0], -1f, Animator.transform);
            if (par)
            {
                if (par.GetComponent<PieceEvocation>())
                {
                    par.GetComponent<PieceEvocation>().noActive = true;
                }
                particle = new ParticleSystem();
                particle = par.GetComponent<ParticleSystem>();
                particle.Stop();
            }
            nextPos = Position;
        }
        public override void GimmickDamage(Piece gim = null) { 
        }
        public override void SkillAction() { 
        }
        public override void BeginOfTurn()
        {
            endoft = false;
        }

        public override void EndOfTurn()
        {
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                return;
            }
            // Runs through the container's coroutine runner, so the hops happen over time after
            // EndOfTurn returns.
            Container.runCortian(MoveThunder);

        }


        IEnumerator MoveThunder()
        {
            Situation = PieceManager.PieceSituation.Moving;
            particle.Play();
            int i = 0;
            while (i < 2)
            {
                // Picks a random neighbour of LastPos with no gimmick, or nilVector3 when there is
                // none, which ends the loop early.
                Vector3 target = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos,true);

                if (target != PieceManager.nilVector3)//移動できる時
                {
                    PieceManager.gimSwapTime = 0.1f;
                    // PieceMap is indexed x * Width + y, so on a width-9 grid the cell (2,3) is
                    // slot 21.
                    var c = PieceManager.PieceMap[(int)target.x * Grid.Width + (int)target.y];
                    // Only an empty cell or a piece that is still dropping can be swapped into;
                    // any other occupant sends the loop back for another random pick without
                    // counting a hop.
                    if (!c || (c && c.drop))
                    {


                        //入れ替えます
                        PieceManager.SwapGimmickPiece(Container, Position, target, 0.4f);
                    }else
                    {
                        continue;
                    }

                    i++;
                    // Waits slightly longer than the 0.4 s swap so each hop finishes before the
                    // next one starts.
                    yield return new WaitForSeconds(0.42f);
                }else
                {
                    break;
                }
            }

            // Reset only if nothing else has changed Situation during the hops, so a newer state
            // is kept.
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
            particle.Stop();
        }

        public override void Damage(int matchX, int matchY)
        {
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                return;
            }

            CannonActive(matchX, matchY);
        }

        void CannonActive(int matchX, int matchY)
        {
            Situation = PieceManager.PieceSituation.Moving;
            int x, y, movX, movY, nextX, nextY;
            x = (int)LastPos.x;
            y = (int)LastPos.y;
            // The push direction is the negated offset from the matched cell. With the bike at
            // (4,4) and a match at (3,4), movX = 1 and movY = 0, so the bike heads for (5,4).
            movX = (matchX - (int)LastPos.x) * -1;
            movY = (matchY - (int)LastPos.y) * -1;
            nextX = x + movX;
            nextY = y + movY;
            nextPos = new Vector3(nextX, nextY);
            // The trigger is chosen by whether the push goes toward larger x or not.
            if (nextPos.x > LastPos.x)
            {
                Animator.SetTrigger("gyakuPneww");
            }else
            {
                Animator.SetTrigger("Pneww");
            }
            // Stored so BikeRun can read the direction after the coroutine starts.
            BikeMove = new Vector3(movX, movY);

            Container.runCortian(BikeRun);

        }



        private IEnumerator BikeRun()
        {

            int starLastPosX = (int)LastPos.x;
            int starLastPosY = (int)LastPos.y;
            int movX = (int)BikeMove.x;
            int movY = (int)BikeMove.y;

            int nextX = (int)LastPos.x + movX;
            int nextY = (int)LastPos.y + movY;
            int Witdh = Grid.Width;
            int Height = Grid.Height;
            int count = 0;
            int count2 = 0;

            // Scans forward from the first cell ahead and stops at the board edge, at a cell
            // holding a gimmick, or after 12 checks. Ordinary pieces do not stop it.
            while (true)
            {
                count2++;
                if(count2 > 12) { break;}
                
                if (nextX >= 0 && nextX < Witdh && nextY >= 0 && nextY < Height)
                {
                    var c = PieceManager.PieceMap[nextX*Witdh+nextY];


                    if (c && c.pieceClass == PieceManager.PieceClass.Gimmick)
                    {
                        break;
                    }

                }else
                {
                    break;
                }
                nextX += movX;
                nextY += movY;
                count++;
            }
            // Steps back one cell so nextX and nextY point at the last free cell. With the bike at
            // (4,4) moving +x on a width-9 board with no gimmicks, cells 5 to 8 pass, 9 is off the
            // board, count is 4, and the bike stops at (8,4).
            nextX -= movX;
            nextY -= movY;

            // If the first cell ahead was already blocked, the bike stays where it is and is only
            // set back to Ready.
            if (LastPos != new Vector3(nextX, nextY))
            {
                if (particle)
                {
                    particle.Play();
                }
                LastPos = new Vector3(nextX, nextY);
                Container.RemoveFromList();
                // The move takes 0.2 s per cell passed, so 4 cells take 0.8 s.
                Util.MoveTo(Container, LastPos, count * 0.2f);
                PlaySound(0, 0);
            }else
            {
                if (Situation == PieceManager.PieceSituation.Moving)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
            }

            // A second pass restarts from the cell next to the starting position to hit whatever
            // lay along the path.
            nextX = starLastPosX + movX;
            nextY = starLastPosY + movY;

            count = 0;

            while (true)
            {
                count++;
                if (count > 15) { break; }
                // Each step waits 0.2 s, the same per-cell time the move uses, so the hits follow
                // the bike. The pass stops at the board edge, at the first gimmick, which is still
                // hit, or after 15 steps.
                yield return new WaitForSeconds(0.2f);

                if (nextX >= 0 && nextX < Witdh && nextY >= 0 && nextY < Height)
                {
                    var c = PieceManager.PieceMap[nextX * Witdh + nextY];

                    if (c)
                    {
                        PieceManager.action.InstantiateParticle(c.Position, Pa[1], -5f);
                        // The bike's container is passed in as the source of the damage.
                        c.GimmickDamage(Container);
                        if (c.pieceClass == PieceManager.PieceClass.Gimmick)
                        {
                            break;
                        }
                    }

                }
                else
                {
                    break;
                }
                nextX += movX;
                nextY += movY;
            }
        }

        public override void AnimCallFunc(int param)
        {
            if (param == 99)
            {

                // Witdh here is the inherited member, not the local variable in BikeRun.
                int num = (int)LastPos.x * Witdh + (int)LastPos.y;
                var targetGim = PieceManager.PieceMap[num];
                // Claims the landing cell for the bike before checking what was in it.
                PieceManager.PieceMap[num] = Container;

                if (targetGim)
                {
                    // If a different gimmick that is not dropping held the cell, the bike does not
                    // stay there. The first non-null normal piece near LastPos becomes a piece
                    // with this bike's data Id, the old gimmick is put back into the cell, and
                    // this container is destroyed.
                    if(targetGim.GetPieceUniqueId != Container.GetPieceUniqueId && targetGim.pieceClass == PieceManager.PieceClass.Gimmick && !targetGim.drop)
                    {
                        var gim = PieceManager.GetNearPieceAll(LastPos, PieceManager.PieceState.normal, false);
                        for (int i = 0; i < gim.Count; i++)
                        {
                            if (gim[i])
                            {
                                gim[i].ChooseClass(gim[i].Position, PieceDataManager.GetPieceData(Id), false, false);

                                PieceManager.PieceMap[num] =targetGim;
                                Container.DestroyGameObject();
                                return;
                            }
                        }
                    }else
                    {

                        // Any other occupant is deleted.
                        targetGim.Delete(false,true);
                    }


                }
                if (particle)
                {
                    particle.Stop();
                }

                // Refills the board once the slide has resolved.
                PieceManager.action.DropPiece(0.38f);
                if (Situation == PieceManager.PieceSituation.Moving)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }
    }
}
