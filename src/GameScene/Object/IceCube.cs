/*
 * Snowball gimmick with two hit points. Match damage only plays a sound at Hp 2 and breaks the
 * cube at Hp 1, while power and gimmick hits break a layer whenever the state is still ice_cube.
 * damageProcess lowers Hp, swaps the sprite at 1 and fires the CubeFade trigger at 0; AnimCallBack
 * then sets the score to 80 and deletes the container. After three ends of turn, a cube still in
 * the ice_cube state is replaced by piece data 257.
 */
using UnityEngine;
using GameScene.Manager;


namespace GameScene.Object
{
    /// <summary>
    ///  スノーボール
    /// </summary>
    public class IceCube : Gimmick
    {
        /// <summary>
        /// 初期化用
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            Animator.runtimeAnimatorController = PieceManager.action.GetAnimator(0);

        }

        /// <summary>
        /// 消し対象設定用
        /// </summary>
        public override void SkillDelete()
        {
            // Skill deletion applies only while the state is ice_cube. Zeroing Hp first makes the
            // single decrement land at -1, which still fires CubeFade.
            if (State != PieceManager.PieceState.ice_cube) return;
            Hp = 0;
            damageProcess();
        }


        /// <summary>
        /// Damage処理
        /// </summary>
        public override void SkillDamage()
        {
            // Skill damage acts only on a full cube, taking it from 2 to 1.
            if(Hp == 2)
            {
                damageProcess();
            }
        }

        /// <summary>
        /// パワーダメージ処理
        /// </summary>
        /// <param name="powerState">渡されたパワースキル消し属性</param>
        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            if (State== PieceManager.PieceState.ice_cube)
            {
                damageProcess();

            }
            Debug.Log("Cube特殊ダメージ");
        }

        /// <summary>
        /// ブロックギミックのダメージ処理用
        /// </summary>
        /// <param name="gim">ダメージ元のギミック</param>
        public override void GimmickDamage(Piece gim = null)
        {
            if (State == PieceManager.PieceState.ice_cube)
            {
                damageProcess();
            }
            Debug.Log("Cubeギミックダメージ");
        }

        /// <summary>
        /// マッチダメージ処理
        /// </summary>
        /// <param name="matchX">マッチX位置</param>
        /// <param name="matchY">マッチY位置</param>
        public override void Damage(int matchX, int matchY)
        {
            if (Hp == 2)
            {
                PlaySound(0, 0);
            }
            else if (Hp == 1)
            {

                damageProcess();
            }
        }



        /// <summary>
        /// 消えたときのスコア
        /// </summary>
        public override void AnimCallBack()
        {
            GameManager.action.PuzzleScore = 80;
            Container.Delete();
            
        }

        /// <summary>
        /// ダメージ処理
        /// </summary>
        private void damageProcess()
        {
            PlaySound(1, 2);
            PieceManager.action.InstantiateParticle((Vector2)Position, 19, -5f);
            Hp -= 1;
            if (Hp == 1)
            {
                // Hp - 1 is 0 here, so mySprites[0] is shown.
                Render.sprite = mySprites[Hp - 1];
            }

            if (Hp <= 0)
            {
                Animator.SetTrigger("CubeFade");
            }
        }

        /// <summary>
        /// 次のピースを生成
        /// </summary>
        private void Generate(int ID)
        {

            Container.ChooseClass(Position, PieceDataManager.GetPieceData(ID), false, false);

        }

        /// <summary>
        /// ターン終了時には次のオブジェクトの生成を行う
        /// </summary>
        public override void EndOfTurn()
        {
            // Counts every end of turn regardless of damage. For example, a new cube changes at
            // its third end of turn, and again at every later one while the state stays ice_cube.
            turncount++;
            if (turncount >= 3)
            {
                if (State == PieceManager.PieceState.ice_cube)
                {
                    PlaySound(0, 1);
                    Container.ChooseClass(Container.Position, PieceDataManager.GetPieceData(257), false, false);
                }
            }
        }

        /// <summary>
        /// Per-instance turn counter; it starts at 0 and only increases.
        /// </summary>
        private int turncount;
    }
}
