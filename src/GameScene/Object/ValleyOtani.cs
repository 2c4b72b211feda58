/*
 * A friendly piece with a boss-style health display. Each of its damage overrides plays a hit
 * sound and refreshes that display. If no attack is already running, a hit also triggers its
 * attack animation. The animation reports back through AnimCallFunc with 8003. That callback turns
 * one random normal piece into a valley_m piece and clears the attack flag so a later hit can
 * start a new attack. At the end of each turn a coroutine moves the piece one step onto a random
 * neighbouring free cell.
 */
using GameScene.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Object
{
    public class ValleyOtani : Gimmick
    {

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isFriend = true;
            bossChild.Init(this, false);
            bossChild.SetHp(Hp, 5, 0.1f, false);
        }

        /// <summary>
        /// Set when a hit starts the attack animation and cleared in the 8003 callback. While it is
        /// set, hits still sound and refresh the display but start no new animation, so all hits
        /// taken during one animation produce a single summon.
        /// </summary>
        bool attack;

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

        void Damage()
        {
            PlaySound(0, 0);
            bossChild.Damage(Hp, false);
            if (attack) return;
            attack = true;
            BossAnimation();
        }


        void Skill0()
        {
            // Requests one random normal piece. Entries that are null or destroyed fail Unity's
            // implicit bool check below and are skipped.
            List<Piece> pieceList = PieceManager.GetRandomPiece(PieceManager.PieceState.normal, 1, true, 5);
            for (int i = 0; i < pieceList.Count; i++)
            {
                if (pieceList[i])
                {
                    PlaySound(1, 1);
                    PieceManager.SummonType summonType = PieceManager.SummonType.valley_m;
                    pieceList[i].ChooseClass(pieceList[i].LastPos, PieceDataManager.GetPieceData((int)summonType), true, true);
                }
            }
        }

        private IEnumerator MakiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;
            // q only advances after a successful swap, so the loop makes one step. A blocked
            // neighbour goes back through continue to pick another random cell, and having no free
            // neighbour ends the walk through break.
            for (int q = 0; q < 1;)
            {
                var nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos, true);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    // Turns the board coordinates into a flat piece-map index as x * Grid.Width +
                    // y.
                    Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
                    if (!gim || (gim && gim.drop))
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    else continue;
                    q++;
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }
            // Goes back to Ready only if the state is still Moving, so an attack that switched it
            // to Action meanwhile is not overwritten.
            if (Situation == PieceManager.PieceSituation.Moving) Situation = PieceManager.PieceSituation.Ready;
        }


        void DamageIdleReturn()
        {
            bossChild.Damage(Hp, false);
        }

        void BossAnimation()
        {
            Situation = PieceManager.PieceSituation.Action;
            bossChild.ChildTrigger();
        }
        public override void AnimCallFunc(int param)
        {
            if (param == 8003)
            {
                PieceManager.action.InstantiateParticle(Position, 74, -40, null);
                PlaySound(0, 2);
                Skill0();
                // Action is returned to Ready and attack is cleared only after the summon, so hits
                // during the animation cannot queue a second summon.
                if (Situation == PieceManager.PieceSituation.Action) Situation = PieceManager.PieceSituation.Ready;
                attack = false;
            }
        }
    }
}
