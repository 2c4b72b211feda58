using UnityEngine;
using GameScene.Manager;

namespace  GameScene.Object
{

    /// <summary>
    /// 雪降る家ギミック
    /// </summary>
    public class House : Gimmick
    {
        /// <summary>
        ///   初期化用
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="data"></param>
        public override void InitProcessInside(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {

        }

        /// <summary>
        /// マッチでのダメージ処理
        /// </summary>
        /// <param name="x">マッチX位置</param>
        /// <param name="y">マッチY位置</param>
        public override void Damage(int x, int y)
        {
            //消えるときのSE
            PlaySound(0, 0);
        }


        /// <summary>
        /// ギミック側からの消し処理
        /// </summary>
        public override void GimmickDamage(Piece gim = null)
        {
            // Only a santa piece hurts the house; matches play a sound but remove nothing.
            if (gim && gim.State == PieceManager.PieceState.santa)
            {
                UnityEngine.Debug.LogError("House die");
                DamageProcess();
            }

        }

        /// <summary>
        /// ダメージ処理
        /// </summary>
        private void DamageProcess()
        {
            //すでに消滅判定が取られている場合なにもしない
            if (dead) return;
            // Marked dead before the target check, so a second santa hit does nothing.
            dead = true;
            //消すエフェクトは二回以上でない場合のみ
            if (!Container.CheckTarget(true, 261))
            {
                Container.ScaleAndDestroy();
            }
        }
    }
}
