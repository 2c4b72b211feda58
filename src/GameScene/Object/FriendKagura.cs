/*
 * A friendly board character whose hits start an animation only while a fashion piece exists. The
 * animation's 8003 event turns the fashion pieces returned by GetRandomPiece back into normal
 * pieces. All damage overloads route to the private Damage, which refreshes the HP display with Hp
 * unchanged and plays one of three random sounds. The attack flag blocks a second animation until
 * the event fires. At the end of each turn MakiMove steps it onto a free neighbouring cell.
 */
using System.Collections;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class FriendKagura : Gimmick
    {
        private bool attack;
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isFriend = true;
            bossChild.Init(this, false);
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

        public override void Damage(int x, int y)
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
            bossChild.Damage(Hp,false);
            if (attack)
            {
                return;
            }
            // Starting a new attack is blocked only while one is running; the display refresh
            // above happens on every hit.
            attack = true; // 攻撃が終わるまではtrueで次の攻撃はなしにする
            // Random.Range(0, 3) yields 0, 1 or 2, choosing one of three sounds in group 1.
            int sound = Random.Range(0, 3);
            PlaySound(1, sound);
            // With no fashion piece there is nothing for the skill to change, so the flag is
            // cleared at once and the next hit can try again.
            if (CheckFashon())
            {
                BossAnimation();
            }
            else
            {
                attack = false;
            }
        }

        private bool CheckFashon()
        {
            // Scans all 81 cells and returns on the first fashion piece.
            for (int x = 0; x < 81; x++)
            {
                Piece piece = PieceManager.PieceMap[x];
                if (piece && piece.state == PieceManager.PieceState.fashion_piece)
                {
                    return true;
                }
            }

            return false;
        }

        private void Skill0()
        {
            // Each entry is checked before use, so an empty slot in the returned list is skipped.
            var fashionPieces = PieceManager.GetRandomPiece(PieceManager.PieceState.fashion_piece, 1, true, 6);
            for (int i = 0; i < fashionPieces.Count; i++)
            {
                if (fashionPieces[i])
                {
                    Piece piece = fashionPieces[i];
                    PieceManager.action.InstantiateParticle(piece.Position, 74, -5f, null);
                    // RuleCheck runs after each piece's change, one piece at a time, rather than
                    // once after the loop.
                    piece.ChangeState(PieceManager.PieceState.normal);
                    piece.RuleCheck();
                    
                }
            }
        }
        IEnumerator MakiMove()
        {
            // Moves one step: it loops until a swap succeeds, retries if the target holds a piece
            // that is not dropping, and gives up when no neighbour is found.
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
                    // 0.42 s covers the 0.4 s swap before the state is reset.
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
            bossChild.Damage(Hp,false);
            
        }
        private void BossAnimation()
        {
            // Action holds until AnimCallFunc sees event 8003.
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }
        public override void AnimCallFunc(int param)
        {
            // Event 8003 applies the skill, clears Action and re-arms the attack flag.
            if (param == 8003)
            {
                PieceManager.action.InstantiateParticle(Position, 74, -40f, null);

                Skill0();
                if(Situation == PieceManager.PieceSituation.Action)
                {
                    Situation = PieceManager.PieceSituation.Ready;
                }
                attack = false;
            }
        }
    }
}
