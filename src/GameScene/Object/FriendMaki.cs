/*
 * A friendly board character that counts the hits it takes in a turn and answers them after its
 * end-of-turn move. For each hit it turns a random milk bottle piece into piece data 158, or, when
 * no bottle is left, deletes a random milk piece. Damage only lowers HP and bumps makiDamage.
 * MakiMove, started from EndOfTurn, starts the BossAnimation coroutine when makiDamage is above
 * zero. BossAnimation calls checkMilk, which sets checkmilk, and triggers the animation whose 8003
 * event runs Skill0 makiDamage times. BeginOfTurn resets both the counter and checkmilk, so hits
 * never carry over into the next turn.
 */
using System.Collections;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class FriendMaki : Gimmick
    {
        // 牧が牛乳瓶を食べる回数
        private int makiDamage;
        /// <summary>
        /// Set by checkMilk when bottles or milk exist; AnimCallFunc runs the skill only while it
        /// is true.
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
            // Clearing here limits the response to hits taken during the current turn.
            makiDamage = 0;
            checkmilk = false;
        }

        public override void EndOfTurn()
        {
            Container.runCortian(MakiMove);
        }

        private void Damage()
        {
            Hp--;
            PlaySound(0, 2);
            bossChild.Damage(Hp, false);
            // No animation starts on a hit; the count is acted on after the end-of-turn move.
            makiDamage++;
        }
        /// <summary>
        /// 牧が牛乳を見つけて飲む 牧がダメージを受けた回数文飲む
        /// </summary>
        /// <param name="num"></param>
        private void Skill0(int num)
        {
            Debug.LogError("Maki Milk Drink " + num);
            // One slot per cell, so every match fits; the fallback branch reuses the same array.
            int[] milkCases = new int[81];
            int cnt = 0;
            Piece milk = PieceManager.PieceMap[0];
            int x = 0;
            int y = 0;
            for (int i = 0; i < 81; i++)
            {
                milk = PieceManager.PieceMap[i];
                if (milk && milk.State == PieceManager.PieceState.milk_bottle)
                {
                    milkCases[cnt] = i;
                    cnt++;
                }
            }
            if (cnt > 0)
            {
                // Uniform pick among matches: with bottles at indexes 5, 20 and 40, milknum 2
                // selects index 40, which decodes to x = 4, y = 4.
                int milknum =Random.Range(0, cnt);
                int getRank2 = milkCases[milknum];
                milk = PieceManager.PieceMap[getRank2];
                if (milk)
                {
                    x = getRank2 / 9;
                    y = getRank2 % 9;
                    Debug.Log("Friend Maki bottle"+ new Vector2(x, y));
                    // 牧が牛乳瓶飲んだら
                    milk.ChooseClass(milk.Position, PieceDataManager.GetPieceData(158),false, false);
                    // The particle uses the decoded grid coordinates, while ChooseClass keeps the
                    // piece's own Position.
                    PieceManager.action.InstantiateParticle(new Vector2(x, y), 74, -5f, null);
                }
                
            }
            else
            {
                // Only when no bottle exists does it fall back to plain milk pieces, which are
                // deleted.
                Piece milk1 = PieceManager.PieceMap[0];
                // cnt is still 0 in this branch, so milkCases is refilled from its start.
                for (int i = 0; i < 81; i++)
                {
                    milk1 = PieceManager.PieceMap[i];
                    if (milk1 && milk1.state == PieceManager.PieceState.milk)
                    {
                        milkCases[cnt] = i;
                        cnt++;
                    }
                }
                if (cnt > 0)
                {
                    int milknum =Random.Range(0, cnt);
                    int getRank2 = milkCases[milknum];
                    milk1 = PieceManager.PieceMap[getRank2];
                    x = getRank2 / 9;
                    y = getRank2 % 9;
                    Debug.Log("Friend Maki milk"+ new Vector2(x, y));
                    // Here the milk piece is deleted outright instead of being replaced.
                    milk1.Delete();
                    
                    PieceManager.action.InstantiateParticle(new Vector2(x, y), 74, -5f, null);
                }
            }
        }
        private bool checkMilk()
        {
            Piece milk1 = PieceManager.PieceMap[0];
            Piece milk = PieceManager.PieceMap[0];
            // Checks both kinds in one pass and returns at the first match, setting checkmilk
            // along the way.
            for (int i = 0; i < 81; i++)
            {
                milk = PieceManager.PieceMap[i];
                if (milk && milk.State == PieceManager.PieceState.milk_bottle)
                {
                    checkmilk = true;
                    return true;
                }
                milk1 = PieceManager.PieceMap[i];
                if (milk1 && milk1.state == PieceManager.PieceState.milk)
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
            // The move happens before any attack, so the milk effect is applied after the
            // character has stepped.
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
            // Starts the attack sequence only if it was hit this turn.
            if (makiDamage > 0)
            {
                Container.runCortian(BossAnimation);
            }
            // Only Moving is reset; if BossAnimation has already set Action, that state is left in
            // place.
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }

        private void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        IEnumerator BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            // A 0.15 s pause separates the move from the attack.
            yield return new WaitForSeconds(0.15f);
            // If no milk exists, no animation is triggered and no effect follows, so the piece
            // is Ready again at once.
            if (checkMilk())
            {
                PlaySound(0, 1);
                // The animation's 8003 event later calls AnimCallFunc, which returns the state to
                // Ready.
                bossChild.ChildTrigger();
            }
            else if (Situation == PieceManager.PieceSituation.Action)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
           
        }
        /// <summary>
        /// 実際ダメージ処理
        /// </summary>
        /// <param name="param"></param>
        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                // The skill runs only if checkMilk found milk this turn.
                if (checkmilk)
                {
                    PlaySound(0, 0);
                    PieceManager.action.InstantiateParticle(Position, 74, -40f, null);
                    // One Skill0 call per hit: 3 hits this turn use up to 3 bottles or milk
                    // pieces.
                    for (int i = 0; i < makiDamage; i++)
                    {
                        Skill0(1);
                    }
                }
                // Ready is restored whether or not any milk was used.
                if (Situation == PieceManager.PieceSituation.Action) 
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
            }
        }
        
    }
}
