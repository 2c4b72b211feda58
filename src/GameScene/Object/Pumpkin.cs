/*
 * Multi-hit gimmick whose end-of-turn effect depends on hits taken during the turn. Each hit costs
 * one Hp and, on a 6-in-10 roll, arms the tricks flag. BeginOfTurn clears the flag, so the next
 * EndOfTurn shuffles the board if a hit armed it, and otherwise converts one normal piece into
 * candy piece data. When Hp reaches zero it marks itself dead, plays particle 95, converts one
 * piece at once and removes its container. Particles 93 to 95 are preloaded in init for these
 * effects.
 */
using UnityEngine;

using GameScene.Manager;

using Random = UnityEngine.Random;

namespace GameScene.Object
{
    public class Pumpkin : Gimmick
    {
        private static AudioClip[] se = new AudioClip[3];
        private static bool SELoad = false;
        private string[] audioClipFiles = new string[]
        {"pumpkin1_puzzlese", "pumpkin2_puzzlese", "pumpkin3_puzzlese"};

        private AudioSource[] audios = new AudioSource[2];
        /// <summary>
        /// Starts true, so an EndOfTurn that reaches this piece before any BeginOfTurn takes the
        /// shuffle branch.
        /// </summary>
        private bool tricks = true;

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            PieceManager.action.LoadParticle(93);
            PieceManager.action.LoadParticle(94);
            PieceManager.action.LoadParticle(95);

            audios[0] = audioSource;
            audios[1] = Animation.transform.GetComponent<AudioSource>();
        }

        public override void GimmickDamage(Piece gim = null)
        {
            DamageProcess();
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            DamageProcess();
        }

        public override void Damage(int matchX, int matchY)
        {
            DamageProcess();
        }

        public override void BeginOfTurn()
        {
            tricks = false;
        }

        public override void EndOfTurn()
        {
            if (tricks)
            {
                tricks = false;
                PlaySound(1, 2);
                PieceManager.action.InstantiateParticle(Position, 94);
                SupportManager.support.Shuffle(true);
            }
            else
            {
                SummonCandy();
            }
        }

        private void DamageProcess()
        {
            // Once dead, further hits do nothing, including the scale animation.
            if (dead)
            {
                return;
            }

            Container.ScaleAnimation(0.7f);

            Hp -= 1;

            PlaySound(0, 0);

            // Range(0, 10) gives 0–9, so values 0–5 arm the flag, a 60% chance per hit. A miss
            // does not clear a flag armed by an earlier hit in the same turn.
            int witch = Random.Range(0, 10);

            if (witch < 6)
            {
                tricks = true;
            }

            if (Hp <= 0)
            {
                dead = true;
                PieceManager.action.InstantiateParticle(Position, 95);
                SummonCandy();
                Container.ScaleAndDestroy();
            }
        }

        private void SummonCandy()
        {
            PieceManager.action.InstantiateParticle(Position, 93);

            // Walks the indices returned for the whole board and converts only the first normal
            // piece it meets, then returns. If none qualifies, only the particle and sound play.
            int[] Y = RandomManager.GetRandom(Grid.Width * Grid.Height);
            PlaySound(1, 1);
            for (int i = 0; i < Y.Length; i++)
            {
                int x = Y[i] % 9;

                // The column comes from index % 9, so cells with x of 7 or 8 are passed over. For
                // example, index 25 gives 25 % 9 = 7 and is skipped.
                if (x > 6)
                {
                    continue;
                }

                int y = Y[i] / 9;
                Piece p = PieceManager.PieceMap[Y[i]];

                if (p && p.State == PieceManager.PieceState.normal)
                {
                    PieceManager.action.InstantiateParticle(Position, 94);
                    int wid = 188;
                    // Picks the candy data id: rolls 0–5 give 188 (60%), 6–8 give 189 (30%) and 9
                    // gives 190 (10%).
                    int witch = Random.Range(0, 10);
                    if (witch < 6)
                    {
                        wid = 188;
                    }
                    else if (witch < 9)
                    {
                        wid = 189;
                    }
                    else
                    {
                        wid = 190;
                    }

                    p.ChooseClass(p.Position, PieceDataManager.GetPieceData(wid));
                    return;
                }
            }
        }
    }
}
