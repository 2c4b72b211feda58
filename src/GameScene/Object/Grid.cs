/*
 * Static board size shared by the game code: a 9 by 9 grid exposed through read-only Width and
 * Height, with maxY sized by height. Other classes index cells as x * Width + y.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Object
{
    public abstract class Grid : MonoBehaviour
    {
        #region PublicValue
        //横マス幅
        protected static int width = 9;
        //縦マス幅
        protected static int height = 9;
        //縦マスの最大値
        protected static int[] maxY = new int[Grid.height];

        #endregion

        #region Method   
        /// <summary>
        /// 横マス幅
        /// </summary>
        public static int Width
        {
            get { return width; }
        }

        /// <summary>
        /// 縦マス幅
        /// </summary>
        public static int Height
        {
            get { return height; }
        }

        #endregion
    }
}
