/*
 * A friend-side boss piece whose hits refresh its health bar and, on the first hit while idle,
 * start its attack animation. Damage sets Acquisition to 2, so later hits only play a sound and
 * refresh the bar. The animation's 8003 callback runs Skill0, which turns a random normal piece
 * into a teddy bear piece. Independently, every EndOfTurn starts MakiMove, which steps the piece
 * to a random neighbouring cell free of gimmicks.
 */
using UnityEngine;
using GameScene.Manager;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace GameScene.Object
{
    public class TeddyMaki : Gimmick
    {

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isFriend = true;
            bossChild.Init(this, false);
            bossChild.SetHp(Hp, 5, 0.1f, false);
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

        public override void BeginOfTurn() { }
        bool attack = false;
        public override void EndOfTurn()
        {
            Container.runCortian(MakiMove);
        }

        void Damage()
        {
            PlaySound(0, 0);
            bossChild.Damage(Hp, false);
            // Acquisition 2 marks an attack that has already been triggered, so repeated hits
            // start the animation only once.
            if (Acquisition == 2)
            {
                return;
            }
            Acquisition = 2;
            BossAnimation();
        }

        void Skill0()
        {
            // Requests one normal piece. A null entry in the list sets Acquisition back to 0
            // instead of summoning.
            List<Piece> pieces = PieceManager.GetRandomPiece(PieceManager.PieceState.normal, 1, true);
            for (int i = 0; i < pieces.Count; i++)
            {
                if (pieces[i])
                {
                    PlaySound(1, 1);
                    PieceManager.SummonType type = PieceManager.SummonType.teddy_bear;
                    PieceManager.action.InstantiateParticle(pieces[i].Position, 199, -5);
                    // ChooseClass reinitialises the chosen piece in place with the data for the
                    // teddy_bear summon type.
                    pieces[i].ChooseClass(Vector2.zero, PieceDataManager.GetPieceData((int)type), false);
                }
                else
                {
                    Acquisition = 0;
                }
            }
        }

        IEnumerator MakiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;

            for (int i = 0; i < 1; ++i)
            {
                // LastPos is the piece's grid cell. nilVector3 means there is no free neighbour,
                // and the move ends.
                Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos, true);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    // PieceMap is indexed x * Grid.Width + y. The swap happens only when the
                    // target cell is empty or its piece is dropping.
                    Piece gim = PieceManager.PieceMap[((int)nextPos.x) * Grid.Width + ((int)nextPos.y)];
                    if (!gim || (gim && gim.drop))
                    {
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    }
                    else
                    {
                        // Decrementing i repeats the single step with a fresh random pick when the
                        // chosen cell is occupied.
                        --i;
                        continue;
                    }
                    // Waits slightly longer than the 0.4 second swap so the move finishes before
                    // the situation returns to Ready.
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }
            // Only Moving is reset, so a situation changed during the move, such as Action, is
            // left as it is.
            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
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
                PieceManager.action.InstantiateParticle(Position, 74, -40);
                Skill0();
                if (Situation == PieceManager.PieceSituation.Action)
                    Situation = PieceManager.PieceSituation.Ready;
            }
        }
    }
}
