/*
 * A friendly board character that turns every hit into points. Each hit lowers HP, refreshes the
 * display and at once adds 500 to a running score capped at 10000. The score is written to
 * GameManager's PuzzleScore and shown on a text particle spawned over the character, with a sound
 * that rises in three steps. There is no attack flag and no animation event, so every hit scores,
 * even when hits overlap. EndOfTurn moves it one step onto a free neighbour.
 */
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class FriendSelnorio : Gimmick
    {
        /// <summary>
        /// Kept per instance and never reset, so it only grows until it reaches 10000.
        /// </summary>
        private int score;
        
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isFriend = true;
            bossChild.Init(this, true);
            bossChild.SetHp(Hp, 5.0f, 0.1f);
        }
        
        public override void SkillDamage()
        {
            Damage();
        }

        public override void SkillDamage(int num)
        {
            Damage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            Damage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            Damage();
        }

        public override void Damage(int matchX, int matchY)
        {
            Damage();
        }
        public override void BeginOfTurn()
        {
        }

        public override void EndOfTurn()
        {
            Container.runCortian(MakiMove);
        }

        private void Damage()
        {
            Hp--;
            PlaySound(0, 3);
            bossChild.Damage(Hp, true);
            bossChild.Damage(Hp,false);
            // Runs the score skill directly on every hit, without waiting for an animation.
            BossAnimation(0, 1, 0f);
        }
        /// <summary>
        /// スコアを加算して表示する
        /// </summary>
        private void Skill0(int num)
        {
            // 20 hits reach 10000; later hits keep the score there.
            score += 500;
            if (score >= 10000)
            {
                score = 10000;
            }
            GameObject star =  PieceManager.action.InstantiateParticle(Position ,82, -40f, Animation.transform);
            // PuzzleScore is set to the running total rather than increased by it.
            GameManager.action.PuzzleScore = score;
            star.GetComponent<TextMesh>().text = score.ToString();
            // sortingOrder 100 draws the number above renderers with a lower order in the same
            // layer.
            star.GetComponent<MeshRenderer>().sortingOrder = 100;
            // Sound 0 plays below 5000, 1 from 5000 to 9999, and 2 at the cap; for example, the
            // 10th hit reaches 5000 and plays sound 1.
            if (score < 5000)
            {
                PlaySound(1,0);
            }
            else if(score >= 5000 && score < 10000)
            {
                PlaySound(1,1);
            }
            else
            {
                PlaySound(1,2);
            }
        }
        
        /// <summary>
        /// 移動アニメーション
        /// </summary>
        IEnumerator MakiMove()
        {
            // Moves one step per turn, retrying when the target holds a piece that is not
            // dropping.
            Situation = PieceManager.PieceSituation.Moving;
            int i = 0;
            while (i < 1)
            {
                Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    var gim = PieceManager.PieceMap[(int) nextPos.x * Grid.Width + (int) nextPos.y];
                    if (!gim || (gim && gim.drop))
                    {
                      PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    }
                    else
                    {
                        continue;
                    }
                    
                    i++;
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }
            // Ready is restored only if the state is still Moving.
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }

        private void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        private void BossAnimation(int skill = 0, int num = 0, float wait = 0)
        {
            PieceManager.action.InstantiateParticle(Position ,81, -40f, null);
            Skill0(num);
        }
    }
}
