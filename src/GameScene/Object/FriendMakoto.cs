/*
 * A friendly board character that loses one HP per hit. On a hit outside an attack, it plays an
 * animation whose 8003 event converts one normal piece into one of three piece kinds, picked by
 * weighted chance. The attack flag spans the time from hit to event, so further hits only lower
 * HP. EndOfTurn moves it one step onto a free neighbour through the MakiMove coroutine.
 */
using System.Collections;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class FriendMakoto : Gimmick
    {
        private bool attack;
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
            // HP and the display change on every hit; only the animation waits on attack.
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
        /// タイマーをランダムに生成する
        /// </summary>
        private void Skill0(int num)
        {
            // Walks the cell indexes in the order RandomManager returns them, so the first
            // eligible cell in that order is chosen.
            int[] rank = RandomManager.GetRandom(Grid.Width*Grid.Height);
            for (int i = 0; i < rank.Length; i++)
            {
                // Indexes hold 9 cells per column; rows 7 and 8 (y > 6) are never converted.
                int y = rank[i] % 9;
                if (y > 6)
                {
                    continue;
                }
                // For example, index 31 gives x = 3, y = 4.
                int x = rank[i] / 9;
                Piece piece = PieceManager.PieceMap[rank[i]]; 
                // Only normal pieces qualify; if none exists in rows 0 to 6, nothing changes and
                // no sound plays.
                if (piece && piece.State == PieceManager.PieceState.normal)
                {
                    // 変更処理
                    PieceManager.action.InstantiateParticle(new Vector2(x, y), 74, -5f, null);
                    int newBomb =188;
                    // rand is 0 to 9: 0 to 5 keeps 188 (60%), 6 to 8 gives 189 (30%), and 9 gives
                    // 190 (10%).
                    int rand = UnityEngine.Random.Range(0, 10);
                    if (rand < 6)
                    {
                        newBomb = 188;
                    }else if (rand < 9)
                    {
                        newBomb = 189;
                    }
                    else
                    {
                        newBomb = 190;
                    }
                    piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData(newBomb),
                        false, false);
                    PlaySound(0, 1);
                    // Stops after the first conversion, so at most one piece changes per call.
                    break;
                }
            }
        }
        /// <summary>
        /// 移動アニメーション
        /// </summary>
        IEnumerator MakiMove()
        {
            // One-step move: it retries when the target holds a piece that is not dropping, and
            // stops when no neighbour is found.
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
                    // 0.42 s outlasts the 0.4 s swap before the state is reset.
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }
            // Only Moving is put back to Ready, so another state set during the move is kept.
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
            // Action lasts until AnimCallFunc handles event 8003.
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }
        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                PieceManager.action.InstantiateParticle(Position, 74, -40f, null);
                Skill0(1);
                if (Situation == PieceManager.PieceSituation.Action)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
                // Clears attack so the next hit can start another animation.
                attack = false;
            }
        }
        
    }
}
