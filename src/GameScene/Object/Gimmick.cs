/*
 * Base for piece gimmicks built on PieceCore. InitProcess logs a message and hands setup to the
 * virtual InitProcessInside, which the piece state classes override. The damage, skill, turn and
 * action overrides are empty, so subclasses replace only the events they use. GimDelete is the
 * shared removal path: it scores, shows a particle, optionally plays the boss delete sound, counts
 * down matching clear targets and deletes the container.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class Gimmick : PieceCore
    {
        /// <summary>
        /// Boss fields for subclasses; this class does not read them.
        /// </summary>
        protected bool bossFlag = false;
        protected int bossSkill = 0;
        protected int bossSkill2 = 0;
        protected int bossNum = 0;

        /// <summary>
        /// 前処理のためのInit　継承の為
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public override void InitProcess(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Debug.Log("Gimmick Init");
            InitProcessInside(pos, data);
        }

        public virtual void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        /// <summary>
        /// ダメージ
        /// </summary>
        public override void MatchDamage(int x, int y)
        {
        }

        /// <summary>
        /// ダメージ
        /// </summary>
        public override void Damage(int x, int y)
        {
        }

        /// <summary>
        /// 直接攻撃
        /// </summary>
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
        }

        /// <summary>
        /// スキルアクション
        /// </summary>
        public override void SkillAction()
        {
        }

        /// <summary>
        /// スキルによるダメージ
        /// </summary>
        public override void SkillDamage()
        {
        }

        /// <summary>
        /// スキルによるダメージ
        /// </summary>
        public override void SkillDamage(int num)
        {
        }

        /// <summary>
        /// スキルによる消し
        /// </summary>
        public override void SkillDelete()
        {
        }

        /// <summary>
        /// スキルによるダメージ後の待機
        /// </summary>
        public override void SkillWait(int num)
        {
        }

        /// <summary>
        /// やくものダメージ
        /// </summary>
        public override void GimmickDamage(Piece gim = null)
        {
        }

        /// <summary>
        /// やくものアクション
        /// </summary>
        public override void GimmickAction()
        {
        }


        public override void EndOfTurn()
        {
        }

        /// <summary>
        /// ターン開始時のメソッド
        /// </summary>
        public override void BeginOfTurn()
        {
        }

        public override void Action()
        {
        }


        protected void GimDelete(int Ids = 0, bool seOn = true, int par = 56)
        {
            // An Ids of 0 means this piece's own Id, so callers can pass a different id to credit
            // another target.
            if (Ids == 0)
                Ids = Id;
            // 消した時のスコア
            GameManager.action.PuzzleScore= 3000;
            // par defaults to particle 56, and callers can pass another id.
            PieceManager.action.InstantiateParticle(Position, par);
            if (seOn)
                AudioManager.PlaySoundEffect(AudioManager.GameSe.boss_delete_sound);
            // In piece-clearing mode, every target with a matching targetID loses one count, and
            // the container is marked as having hit a target.
            if (Manager.GameManager.action._clearType == GameManager.ClearType.PIECE)
            {
                var i = 0;
                while (i < Manager.GameManager.action.TargetScores.Length)
                {
                    if (Ids == Manager.GameManager.action.TargetScores[i].targetID)
                    {
                        Container.targetCheck = true;
                        Manager.GameManager.action.TargetScores[i].SubstructVal(1);
                    }
                    ++i;
                }
            }
            // Delete runs last, after the score, effects and targets have been handled.
            Container.Delete(); // 削除
        }
    }
}
