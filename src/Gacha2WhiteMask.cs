/*
 * Fades a full-screen white image in by raising its alpha in fixed steps.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// 画面全体を白くする処理を実装したクラス
/// </summary>
public class Gacha2WhiteMask : MonoBehaviour {
    /// <summary>
    /// 白い画像
    /// </summary>
    public Image image;

    public IEnumerator whiteIn()
    {
        // Twenty steps of 0.05 alpha, 0.07 seconds apart: about 1.4 seconds from alpha 0 to 1.
        var count = 20;
        var waitTime = 0.07f;
        Color diff = new Color(0, 0, 0, 1.0f / count);
        while (--count >= 0)
        {
            image.color += diff;
            yield return new WaitForSeconds(waitTime);
        }
    }
}
