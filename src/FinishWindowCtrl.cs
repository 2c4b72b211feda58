/*
 * Its OK handler closes the finish window and the window set as parent with one tap.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FinishWindowCtrl : MonoBehaviour
{
    [SerializeField]
    private WindowAnimation window;
    [SerializeField]
    private WindowAnimation parent;
    [SerializeField]
    private WindowAnimation grandparent;

    /// <summary>
    /// 削除終了ウィンドウを閉じます
    /// </summary>
    public void OnTapOK()
    {
        window.WindowCloseAnimation();
        parent.WindowCloseAnimation();
    }
}
