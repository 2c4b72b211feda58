/*
 * Skip button that loads the GachaResult scene at once, leaving the draw presentation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Gacha
{
    /// <summary>
    /// ガチャ演出のスキップボタンタップ時の処理を行う
    /// </summary>
    public class Gacha2SkipButton : MonoBehaviour
    {
        /// <summary>
        /// スキップボタンタップ時の処理
        /// </summary>
        public void OnTapSkipButton()
        {
            SceneManager.LoadScene("GachaResult");
        }
    }
}
