/*
 * Fades a full-screen white Image in or out over a given time by lerping its alpha each frame. The
 * image is enabled at the start and disabled after a fade-out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Gacha
{
    /// <summary>
    /// 画面全体を覆う白い画像を出したり消したりする
    /// </summary>
    public class Gacha2WhiteOut : MonoBehaviour
    {
        /// <summary>
        /// time秒で白くする（0ならすぐ）
        /// </summary>
        public IEnumerator Appear(float time)
        {
            yield return fade(0f, 1f, time);
        }

        /// <summary>
        /// time秒で白を消す。消えたら画像を切る
        /// </summary>
        public IEnumerator Disappar(float time)
        {
            yield return fade(1f, 0f, time);
            GetComponent<Image>().enabled = false;
        }

        private IEnumerator fade(float from, float to, float time)
        {
            Image image = GetComponent<Image>();
            image.enabled = true;
            // With time 0 the loop never runs, and the final assignment sets the target alpha at
            // once. With time 1 at 60 fps, alpha moves about 1/60 per frame.
            for (float t = 0f; t < time; t += Time.deltaTime)
            {
                image.color = new Color(1f, 1f, 1f, Mathf.Lerp(from, to, t / time));
                yield return null;
            }
            // Snaps to the exact end value, because the loop stops before t reaches time.
            image.color = new Color(1f, 1f, 1f, to);
        }
    }
}
