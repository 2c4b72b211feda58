/*
 * Two-stage block that loses Hp to damage and scales down once Hp reaches zero. On the animation
 * callback it either turns into another piece or counts toward piece-collection targets, then
 * deletes itself. Match damage only lands at Hp 1 and skill damage only at Hp 2, while power and
 * gimmick hits always land. The sprite changes to its second stage when Hp reaches 1.
 */
namespace GameScene.Object
{
    using GameScene.Manager;
    using UnityEngine;

    public class Cube : Gimmick
    {
        private bool attack;
        /// <summary>
        /// Set by Generate so that DieCube stops before the target counting and the delete.
        /// </summary>
        private bool create;

        // ギミック生成時の処理
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            this.Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(AnimatorType.CUBE);
        }

        // セーブデータ復帰
        public override void SaveDataFukki()
        {
        }

        public override void SkillDelete()
        {
            this.Hp = 0;
            this.damageProcess();
        }

        public override void SkillDamage()
        {
            // Only lands when Hp is exactly 2, so a cube already down to 1 ignores skill damage.
            if (this.Hp == 2)
            {
                this.damageProcess();
            }
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            this.damageProcess();
            Debug.Log("Cube特殊ダメージ");
        }

        public override void GimmickDamage(Piece gim = null)
        {
            this.damageProcess();
            Debug.Log("Cubeギミックダメージ");
        }

        public override void Damage(int matchX, int matchY)
        {
            // Matches nearby cannot break the first stage; only a cube already at Hp 1 takes this
            // damage.
            if (this.Hp == 2)
            {
                return;
            }

            if (this.Hp == 1)
            {
                this.damageProcess();
            }
        }

        /// <summary>
        /// Reached from the ScaleAndCallBack animation started when Hp hits zero; parameter 122
        /// marks the point to act.
        /// </summary>
        public override void AnimCallFunc(int param)
        {
            if (param == 122)
            {
                this.DieCube();
            }
        }

        private void DieCube()
        {
            if (this.dead)
            {
                return;
            }

            this.dead = true;
            GameManager.action.PuzzleScore = 80;
            // Each pair of Ids maps to one replacement piece data. The checks are separate ifs,
            // but at most one pair can match a given Id.
            if (this.Id == 113 || this.Id == 114)
            {
                this.Generate(61);
            }

            if (this.Id == 115 || this.Id == 116)
            {
                this.Generate(62);
            }

            if (this.Id == 117 || this.Id == 118)
            {
                this.Generate(63);
            }

            if (this.Id == 134 || this.Id == 135)
            {
                this.Generate(64);
            }

            if (this.Id == 136 || this.Id == 137)
            {
                this.Generate(65);
            }

            if (this.Id == 138 || this.Id == 139)
            {
                this.Generate(66);
            }

            if (this.Id == 140 || this.Id == 141)
            {
                this.Generate(58);
            }

            if (this.Id == 142 || this.Id == 143)
            {
                this.Generate(59);
            }

            if (this.Id == 144 || this.Id == 145)
            {
                this.Generate(60);
            }

            if (this.create)
            {
                return;
            }

            Debug.LogError("Cube Id 先" + this.Id);
            // round lets Ids 94 and 95 also count toward each other: a 94 cube counts for target
            // 95, and a 95 cube counts for target 94.
            var round = 0;
            if (this.Id == 94)
            {
                round = 1;
            }

            if (this.Id == 95)
            {
                round = -1;
            }

            Debug.Log("Cube Id　後" + this.Id);
            this.Hp = 0;
            if (GameManager.action._clearType == GameManager.ClearType.PIECE)
            {
                for (var i = 0; i < GameManager.action.TargetScores.Length; ++i)
                {
                    var targetID = GameManager.action.TargetScores[i].targetID;
                    // Every matching target entry is decremented, so entries for both related Ids
                    // can go down for one cube.
                    if (this.Id == targetID || (round == 1 && this.Id + 1 == targetID) ||
                        (round == -1 && this.Id - 1 == targetID))
                    {
                        Debug.Log("Cube Target plus");
                        PieceManager.action.InstantiateParticle(this.Position, this.Pa[1]);
                        GameManager.action.TargetScores[i].SubstructVal(1);
                        this.Container.targetCheck = true;
                    }
                }
            }

            this.Container.Delete();
        }

        private void damageProcess()
        {
            if (this.attack)
            {
                return;
            }

            this.attack = false;
            if (this.State == PieceManager.PieceState.bricks)
            {
                this.PlaySound(0, 1);
            }
            else
            {
                this.PlaySound(0, 0);
            }

            PieceManager.action.InstantiateParticle(this.Position, this.Pa[0]);
            --this.Hp;

            if (this.Hp == 1)
            {
                // With Hp at 1 this selects mySprites[0], the second-stage look.
                this.Render.sprite = this.mySprites[this.Hp - 1];
            }

            if (this.Hp <= 0)
            {
                // Deletion waits for the animation callback into DieCube rather than happening
                // here.
                this.Container.ScaleAndCallBack(0.7f);
            }
        }

        private void Generate(int pll)
        {
            this.create = true;
            Debug.LogError("cube saisei");
            this.Container.ChooseClass(this.Position, PieceDataManager.GetPieceData(pll));
        }
    }
}
