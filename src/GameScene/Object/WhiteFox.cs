/*
 * A friendly piece that lasts four turns. At each end of turn it adds to a counter and walks up to
 * three steps, preferring a nearby snow piece, which it deletes and replaces. At the fourth end of
 * turn it becomes an aoyama_macchi piece. Each hit removes one Hp. At zero it fires horizontal and
 * vertical arrow effects from its position and is destroyed. Otherwise it bomb-damages every piece
 * in the surrounding cells. The dead flag makes hits do nothing after either ending.
 */
using GameScene.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Object
{
    public class WhiteFox : Gimmick
    {
        string[] audioClipFiles = new string[]
        {
            "friend_boss_attack_puzzlese",
            "makoto_match_puzzlese",
        };

        AudioClip[] se;

        int turncount;
        bool attack;
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Container.isFriend = true;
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
            turncount++;
            // turncount starts at 0, so the fourth call reaches 4. dead is set before the change
            // so hits during it are ignored.
            if (turncount >= 4)
            {
                dead = true;
                Container.ChooseClass(Position, PieceDataManager.GetPieceData((int)PieceManager.SummonType.aoyama_macchi), false, false);
            }
            else
            {
                Container.runCortian(MakiMove);
            }

        }

        void Damage()
        {
            // Once dead, further hits neither cost Hp nor cause blasts.
            if (dead) return;
            Hp -= 1;
            PlaySound(0, (int)Bgm.damage);
            if (Hp <= 0)
            {
                dead = true;
                PieceManager.action.PowerProcess(PieceManager.PowerType.arrowHorizontal, LastPos, PieceManager.PieceType.aoyama, false);
                PieceManager.action.PowerProcess(PieceManager.PowerType.arrowVertical, LastPos, PieceManager.PieceType.aoyama, false);
                Container.ScaleAndDestroy(false, false);
            }
            else
            {
                // range 1 gives the 3x3 square around LastPos, with the centre skipped below.
                int range = 1;
                int from_x, from_y, to_x, to_y;
                Vector3 pos = LastPos;
                from_x = (int)pos.x - range;
                from_y = (int)pos.y - range;
                to_x = (int)pos.x + range;
                to_y = (int)pos.y + range;
                for (int i = from_x; i <= to_x; i++)
                    for (int j = from_y; j <= to_y; j++)
                    {
                        if (i == (int)pos.x && j == (int)pos.y) continue;
                        // Cells outside 0..Witdh-1 in either coordinate are skipped, so an edge
                        // position hits five neighbours and a corner hits three.
                        if (i < 0 || i >= Witdh || j < 0 || j >= Witdh) continue;
                        Piece target = PieceManager.PieceMap[i * Witdh + j];
                        if (target)
                        {
                            target.PowerDamage(PieceManager.PieceState.bomb);
                        }
                    }
            }
        }
        private void Skill0()
        {
            // Random.Range with int arguments excludes the upper bound, so count is 1, 2 or 3.
            int count = UnityEngine.Random.Range(1, 4);
            List<Piece> pieceList = PieceManager.GetRandomPiece(PieceManager.PieceState.normal, count, true, 6);
            for (int i = 0; i < pieceList.Count; i++)
            {
                if (pieceList[i])
                {
                    PieceManager.action.InstantiateParticle(pieceList[i].Position, 74, -5, null);
                    pieceList[i].ChooseClass(Vector2.zero, PieceDataManager.GetPieceData((int)PieceManager.SummonType.snow_3), false, false);
                }
            }
        }

        private IEnumerator MakiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;
            // Three successful steps per turn; q advances only after a swap.
            for (int q = 0; q < 3;)
            {
                bool snow = false;
                Vector3 nextPos = default(Vector3);
                // A nearby snow piece is the preferred destination. The snow flag lets that cell
                // be taken even though its piece does not drop.
                Piece tmp = PieceManager.GetNearPiece(Position, PieceManager.PieceState.snow, false);
                if (tmp)
                {
                    snow = true;
                    nextPos = tmp.LastPos;
                }
                else nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos, true);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    Piece gim = PieceManager.PieceMap[(int)nextPos.x * Witdh + (int)nextPos.y];
                    if (!gim || (gim && (gim.drop || snow)))
                    {
                        // The occupant is deleted before the swap so the fox can take its cell.
                        if (gim) gim.Delete();
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    }
                    else continue;
                    q++;
                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }
            if (Situation == PieceManager.PieceSituation.Moving) Situation = PieceManager.PieceSituation.Ready;
        }
    }
}
