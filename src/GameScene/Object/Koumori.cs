/*
 * A moving gimmick that loses one Hp per hit. At each end of turn it walks up to two steps to
 * random free neighbouring cells, then destroys one adjacent powered piece. At zero Hp it is
 * marked dead and scaled out through the container, unless CheckTarget claims it. Initialisation
 * wires two audio sources and preloads particles 89 and 90.
 */
using System.Collections;
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Koumori : Gimmick
    {
        public string[] audioClipFiles = new string[] { "bat1_puzzlese", "bat2_puzzlese", "bat3_puzzlese", "bat4_puzzlese" };
        /// <summary>
        /// Index 0 is the gimmick's own audio source and index 1 is the one on the Animation
        /// object; both are filled in InitProcessInside.
        /// </summary>
        private AudioSource[] audios = new AudioSource[2];

        private AudioClip[] se;

        private GameManager.TargetScore targetScore;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            audios[0] = audioSource;
            audios[1] = Animation.transform.GetComponent<AudioSource>();

            PieceManager.action.LoadParticle(89);
            PieceManager.action.LoadParticle(90);

            PlaySound(1, 3);
        }

        /// <summary>
        /// Setting Hp to 0 means the single decrement in getDamage leaves -1, so the death branch
        /// runs regardless of the health remaining.
        /// </summary>
        public override void SkillDelete()
        {
            Hp = 0;
            getDamage();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            getDamage();
        }

        public override void Damage(int matchX, int matchY)
        {
            getDamage();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            getDamage();
        }

        /// <summary>
        /// Each call plays particle 89 and removes one Hp. The first call that reaches zero or
        /// below sets dead, plays sound 2 and hands off to IncreaseTarget. Later calls stop at the
        /// dead check, and non-lethal hits play sound 0.
        /// </summary>
        public void getDamage()
        {
            Hp -= 1;
            PieceManager.action.InstantiateParticle(Position, 89, -5, null);
            if (Hp <= 0)
            {
                if (dead)
                    return;
                dead = true;
                PlaySound(0, 2);
                IncreaseTarget();
            }
            else
            {
                PlaySound(0, 0);
            }
        }

        public override void BeginOfTurn()
        {
        }

        public override void EndOfTurn()
        {
            Container.runCortian(MakiMove);
        }

        /// <summary>
        /// Same stepping rules as the other movers, but for two steps. A blocked target retries
        /// without using up a step, and running out of free cells stops early. The attack is made
        /// from wherever the gimmick ends up.
        /// </summary>
        private IEnumerator MakiMove()
        {
            Situation = PieceManager.PieceSituation.Moving;
            for (int i = 0; i < 2; i++)
            {
                Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos);
                if (nextPos != PieceManager.nilVector3)
                {
                    PieceManager.gimSwapTime = 0.1f;
                    Piece gim = PieceManager.PieceMap[(int)nextPos.x * Grid.Width + (int)nextPos.y];
                    if (!gim || (gim && gim.drop))
                        PieceManager.SwapGimmickPiece(Container, Position, nextPos, 0.4f);
                    else
                    {
                        i--;
                        continue;
                    }

                    yield return new WaitForSeconds(0.42f);
                }
                else
                {
                    break;
                }
            }

            KoumoriAttack();

            if (Situation == PieceManager.PieceSituation.Moving)
            {
                Situation = PieceManager.PieceSituation.Ready;
            }
        }

        /// <summary>
        /// Collects the orthogonal neighbours (i or j zero, but not both) that are on the board and
        /// hold a piece with a positive powerType. ck has room for exactly those four cells. One of
        /// them is chosen uniformly at random and destroyed with sound 1 and particle 90. With no
        /// powered neighbour nothing happens.
        /// </summary>
        private void KoumoriAttack()
        {
            int cnt = 0;
            Vector2[] ck = new Vector2[4];

            for (int i = -1; i < 2; i++)
            {
                for (int j = -1; j < 2; j++)
                {
                    if (i == 0 && j != 0 || (i != 0 && j == 0))
                    {
                        int x = (int)LastPos.x + i;
                        int y = (int)LastPos.y + j;
                        if (x >= 0 && y >= 0 && x < Grid.Width && y < Grid.Height)
                        {
                            Piece nowPiece = PieceManager.PieceMap[x * Grid.Width + y];
                            if (nowPiece && (int)nowPiece.powerType > 0)
                            {
                                ck[cnt] = new Vector2(x, y);
                                cnt++;
                            }
                        }
                    }
                }
            }

            if (cnt > 0)
            {
                int rCnt = Random.Range(0, cnt);
                int px = (int)ck[rCnt].x;
                int py = (int)ck[rCnt].y;
                Piece po = PieceManager.PieceMap[px * Grid.Width + py];
                if (po)
                {
                    PlaySound(0, 1);
                    PieceManager.action.InstantiateParticle(new Vector2(px, py), 90, -5, null);
                    po.Destory(false, false, false, true);
                }
            }
        }

        /// <summary>
        /// When CheckTarget returns true the method stops without destroying anything; otherwise
        /// the container scales out over 0.3 s.
        /// </summary>
        private void IncreaseTarget()
        {
            if (Container.CheckTarget(true, 0, false, false))
                return;
            Container.ScaleAndDestroy(false, false, 0.3f);
        }
    }
}
