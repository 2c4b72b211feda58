/*
 * Base for controllers that copies the PieceController and TimerController singletons into static
 * fields shared by every subclass once Init runs.
 */
using UnityEngine;

namespace GameScene.Controller
{
    /// <summary>
    /// それぞれのコントローラの親クラス
    /// </summary>
    abstract public class CController : MonoBehaviour
    {
        protected static PieceController Piece;
        protected static TimerController Timer;
		protected void Init()
        {
            Piece = PieceController.action ;
            Timer = TimerController.action;
        }
    }
}
