/*
 * Countdown gimmick that starts at a random count shown by a DynaNumRender. It loses one each
 * turn, plus any DynaCountMinus applied by its animation, and the game is lost when the count
 * reaches zero. Power, gimmick and skill-delete hits remove it unless CheckTarget(true) returns
 * true. A continue push restores the starting count once.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using UnityEngine;

    public class Dynamite : Gimmick
    {
        private bool begin;
        private DynaNumRender dynaRender;
        private int StartCount;
        private bool Continue;
        private bool haveToDie;

        // Use this for initialization
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            this.dynaRender = PieceManager.action
                .InstantiateParticle(this.Position, this.Pa[0], -5, this.Animator.transform).GetComponent<DynaNumRender>();
            var of = StageManager.DynaCount;

            if (of == 0)
            {
                of = 5;
            }
            
            // Random.Range with ints excludes the upper bound, so the count is between of and
            // of+4; with a stage DynaCount of 0 it is 5 to 9.
            this.sozai[0] = Random.Range(of,of + 5);

            // Kept so that a continue can reset the fuse.
            this.StartCount = this.sozai[0];
            this.DynaCount(this.sozai[0]);
        }

        public override void SaveDataFukki()
        {
            this.DynaCount(this.sozai[0]);

            // If the save was loaded at zero, the game is lost immediately.
            if (this.sozai[0] <= 0)
            {
                GameManager.action.Lost();
            }
        }

        public override void Action()
        {
            // Continue and PushContinue are cleared in BeginOfTurn, so the reset happens once per
            // push.
            if (this.Continue)
            {
                return;
            }

            if (GameManager.PushContinue)
            {
                this.Continue = true;
                this.sozai[0] = this.StartCount;
                Debug.Log("Push is here");
                PieceManager.action.DynaCountMinus = 0;
                this.DynaCount(this.sozai[0]);
            }
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.TargetClear();
        }

        public override void SkillDelete()
        {
            this.TargetClear();
        }

        // スキルWait
        public override void SkillWait(int num)
        {
            // SkillWait sets the count directly rather than adding to it.
            this.sozai[0] = num;
            this.DynaCount(this.sozai[0]);
        }

        public override void GimmickDamage(Piece gim = null)
        {
            this.TargetClear();
        }

        public override void EndOfTurn()
        {
            // begin limits the decrement to one EndOfTurn call per turn until BeginOfTurn clears
            // it.
            if (this.begin)
            {
                return;
            }

            this.begin = true;
            this.sozai[0]--;
            this.DynaCountLess();
        }

        public override void BeginOfTurn()
        {
            this.Continue = false;
            this.begin = false;
            GameManager.PushContinue = false;
            PieceManager.action.DynaCountMinus = 0;
        }

        public override void AnimCallFunc(int param)
        {
            if (param == 81)
            {
                PieceManager.action.InstantiateParticle(this.Position, this.Pa[1]);
                // The shared DynaCountMinus is subtracted when the animation raises event 81;
                // BeginOfTurn zeroes it each turn.
                this.sozai[0] -= PieceManager.action.DynaCountMinus;
                this.DynaCountLess();
            }
        }

        private void DynaCountLess()
        {
            // Clamped so the display never shows a negative count.
            if (this.sozai[0] <= 0)
            {
                this.sozai[0] = 0;
            }

            this.DynaCount(this.sozai[0]);
            this.PlaySound(0, 1);

            if (this.sozai[0] <= 0)
            {
                PieceManager.action.InstantiateParticle(this.Position, this.Pa[2]);
                this.PlaySound(0, 0);
                GameManager.action.Lost();
            }
        }

        private void DynaCount(int count)
        {
            this.dynaRender.RenderSpriteNum(count);
        }

        private void destroy()
        {
            PieceManager.action.InstantiateParticle(this.Position, this.Pa[3]);
            this.Container.ScaleAndDestroy();
        }

        private void TargetClear()
        {
            // When CheckTarget(true) returns true, the dynamite is left in place.
            if (this.Container.CheckTarget(true))
            {
                return;
            }

            this.destroy();
        }
    }
}
