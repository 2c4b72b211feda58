/*
 * A friendly board character that loses one HP per hit. On a hit that lands outside an attack, it
 * plays its animation, whose 8003 event removes one randomly chosen flame piece from the 81-cell
 * board. The attack flag spans the time from hit to event, so overlapping hits only cost HP.
 * EndOfTurn moves it one step onto a neighbouring cell through the MakiMove coroutine. BeginOfTurn
 * clears checkmilk, which checkGomi sets whenever a flame piece is on the board.
 */
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class FriendImaoji2 : Gimmick
    {
        private bool attack;
        /// <summary>
        /// Reset each turn and set to true by checkGomi when a flame piece is found.
        /// </summary>
        private bool checkmilk;
        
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
            checkmilk = false;
        }

        public override void EndOfTurn()
        {
            Container.runCortian(MakiMove);
        }

        private void Damage()
        {
            // Every hit lowers HP and refreshes the display; the attack flag only decides whether
            // the animation starts.
            Hp--;
            PlaySound(0, 0);
            bossChild.Damage(Hp, false);
            if (attack)
            {
                return;
            }
            attack = true;
            // 今のままだと、ダメージ後に時間差で攻撃する。
            BossAnimation();
        }
        /// <summary>
        /// 炎ピースをランダムで一つ削除する
        /// </summary>
        private void Skill0(int num)
        {
            // Sized for all 81 cells, so every match fits; only the first cnt entries are filled.
            int[] milkCases = new int[81];
            int cnt = 0;
            Piece milk = PieceManager.PieceMap[0];
            int x = 0;
            int y = 0;
            for (int i = 0; i < 81; i++)
            {
                milk = PieceManager.PieceMap[i];
                // Unity's bool check on the piece skips empty cells before state is read.
                if (milk && milk.state == PieceManager.PieceState.flame)
                {
                    milkCases[cnt] = i;
                    cnt++;
                }
            }
            // With no flame piece on the board, nothing is removed.
            if (cnt > 0)
            {
                // Picks uniformly among the matches: with 4 flame pieces, milknum is 0 to 3.
                int milknum =Random.Range(0, cnt);
                int getRank2 = milkCases[milknum];
                milk = PieceManager.PieceMap[getRank2];
                // Indexes hold 9 cells per column, so index 40 decodes to x = 4, y = 4.
                x = getRank2 / 9;
                y = getRank2 % 9;
                milk.SkillDelete();
            }
        }
        private bool checkGomi()
        {
            Piece milk = PieceManager.PieceMap[0];
            for (int i = 0; i < 81; i++)
            {
                milk = PieceManager.PieceMap[i];
                if (milk && milk.state == PieceManager.PieceState.flame)
                {
                    checkmilk = true;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 移動アニメーション
        /// </summary>
        IEnumerator MakiMove()
        {
            // One-step move: it retries while the chosen cell holds a piece that is not dropping,
            // and stops at once when no neighbour is found.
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
                    // The 0.42 s wait covers the 0.4 s swap before Situation returns to Ready.
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }
            // Only Moving is reset, so a state set elsewhere during the move is kept.
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }

        private void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        private void BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            PlaySound(0, 1);
            bossChild.ChildTrigger();
        }
        /// <summary>
        /// 実際ダメージ処理
        /// </summary>
        /// <param name="param"></param>
        public override void AnimCallFunc(int param)
        {
            // Event 8003 from the animation applies the removal, frees the Action state and
            // re-arms attacks.
            if (param == 8003)
            {
                PieceManager.action.InstantiateParticle(Position, 79, -40f, null);
                Skill0(1);
                if (Situation == PieceManager.PieceSituation.Action)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
                attack = false;
            }
        }
        
    }
}
