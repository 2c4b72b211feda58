/*
 * Dynamite piece with a countdown kept in sozai[0] and drawn by a DynaNumRender spawned at setup.
 * The count drops by one at each turn end, and by PieceManager.action.DynaCountMinus when an
 * animation event with parameter 81 fires. Reaching zero or below calls GameManager.action.Lost.
 * BeginOfTurn clears the per-turn guard and the shared values. After a continue is pushed, Action
 * restores the starting count once.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class DynamitePieceState : UsualPiece
    {
        private DynaNumRender dynaRender;
        private int StartCount;
        private bool Continue;
        private int count;
        private bool begin;
        
        public DynamitePieceState()
        {
        }

        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // The spawned object is used as the display only if it carries a DynaNumRender.
            // Otherwise the count is still tracked but nothing is drawn.
            var par = PieceManager.action.InstantiateParticle(Position, Pa[0], -5, Animator.transform);
            if (par && par.GetComponent<DynaNumRender>())
            {
                dynaRender = par.GetComponent<DynaNumRender>();
                // Places the number display at a fixed local offset on the piece.
                dynaRender.transform.localPosition = new Vector3(0.256f, 0.224f, -2.5f);
            }
            count = StageManager.DynaCount;
            // Integer Random.Range excludes its upper bound, so with a stage DynaCount of 3 the
            // start lies between 3 and 8.
            sozai[0] = Random.Range(count, count+6);
            StartCount = sozai[0];
            // With a stage DynaCount of 0, StartCount stays 0, and a continue then sets the count
            // to 0 without redrawing it.
            if (count == 0)StartCount = 0;
            DynaCount(sozai[0]);
        }

        /// <summary>
        /// 復活
        /// </summary>
        public override void SaveDataFukki()
        {
            DynaCount(sozai[0]);
            // After a saved state is restored, a count that is already zero or below ends the
            // game.
            if (sozai[0] <= 0)
            {
                GameManager.action.Lost();
            }
        }

        public override void Action()
        {
            // Continue makes the restore run once per push; EndOfTurn clears it again.
            if (Continue) return;
            if (GameManager.PushContinue)
            {
                Continue = true;
                    sozai[0] = StartCount;
                    if (StartCount == 0)return;
                    DynaCount(sozai[0]);
            }
        }

        /// <summary>
        ///  スキルによるダメージ後の待機
        /// </summary>
        /// <param name="num"></param>
        public override void SkillWait(int num)
        {
            sozai[0] = num;
            DynaCount(sozai[0]);
        }

        public override void EndOfTurn()
        {
            // begin allows only one decrement per turn until BeginOfTurn resets it.
            if (begin) return;
            Continue = false;
            begin = true;
            sozai[0]--;
            DynaCountLess();
        }

        public override void BeginOfTurn()
        {
            begin = false;
            // Clears the shared continue flag and the extra decrement at every turn start, so
            // animation events in the new turn subtract only what that turn adds.
            GameManager.PushContinue = false;
            PieceManager.action.DynaCountMinus=0;
        }

        public override void AnimCallFunc(int param)
        {
            // Event 81 spawns the second particle and subtracts the shared extra decrement. It
            // then goes through the same redraw, sound and loss check as a turn end.
            if (param == 81)
            {
                PieceManager.action.InstantiateParticle(Position,Pa[1]);
                sozai[0] -= PieceManager.action.DynaCountMinus;
                DynaCountLess();
            }
        }

        /// <summary>
        /// カウント処理
        /// </summary>
        void DynaCountLess()
        {
            DynaCount(sozai[0]);
            PlaySound(0, 1);
            // Loss is checked after the redraw and tick sound, so the final count is shown first.
            if (sozai[0] <= 0)
            {
                PieceManager.action.InstantiateParticle(Position,Pa[2]);
                GameManager.action.Lost();
                PlaySound(0, 0);
            }
        }

        /// <summary>
        /// ダイナマイトのカウントを減らす
        /// </summary>
        void DynaCount(int count)
        {
            if (dynaRender)
            {
                dynaRender.RenderSpriteNum(count);
            }
        }

    }
}
