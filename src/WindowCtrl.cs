/*
 * Base for windows that WindowsManager tracks by id. Each instance registers itself under its id
 * when enabled and unregisters when disabled. Open, Close and Hide drive the window's Animator
 * through triggers, and subclasses override id and may override the Open(int) overload.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;

/// <summary>
/// ウィンドウ用のベース。WindowManagerから呼び出されます。
/// </summary>
public class WindowCtrl : MonoBehaviour
{
    public Animator mAnimator;   // ウィンドウの開いたりする操作パネル

    /// <summary>WindowsManager.CtrlDic での一括購入まわりのウィンドウの id</summary>
    public enum WindowId { story = 2, bulkbuy = 14, bulkbuy_confirm = 15 }

    #region プロパティ
    /// <summary>
    /// With this base value, every instance that does not override id registers under -1.
    /// </summary>
    virtual public int id { get { return -1; } }
    #endregion

    #region タグ

    /// <summary>
    /// 有効化時にWindowsManagerへ登録し、無効化時に登録を解除します。
    /// </summary>
    void OnEnable()
    {
        Debug.Log("ADD WindowCtrl: id = " + id, this);
        WindowsManager.Instance.AddCtrl(id, this);
    }

    void OnDisable()
    {
        WindowsManager.Instance.RemoveCtrl(id);
    }

    #endregion

    /// <summary>
    /// 起動時動作
    /// </summary>
    public virtual void Start()
    {
        // Replaces any Animator assigned in the inspector with the one on this object, so Open,
        // Close and Hide depend on Start having run.
        mAnimator = this.GetComponent<Animator>();
    }

    /// <summary>
    /// ウィンドウを開くアニメーション付きで開く
    /// </summary>
    public virtual void Open()
    {
        mAnimator.SetTrigger("isOpen");
    }

    /// <summary>
    /// ウィンドウを開く
    /// </summary>
    public virtual void Open(int state)
    {

    }

    /// <summary>
    /// ウィンドウを閉じるアニメーション付きで閉じる
    /// </summary>
    public virtual void Close()
    {
        mAnimator.SetTrigger("isClose");
    }

    /// <summary>
    /// ウィンドウを非表示にする
    /// </summary>
    public virtual void Hide(bool isOn)
    {
        bool isHide = true;

        // Hide(false) fires isVisualize to show the window again; Hide(true) fires isClose, the
        // same trigger Close uses.
        if (isOn == !isHide)
        {
            mAnimator.SetTrigger("isVisualize");
        }
        else if (isOn == isHide)
        {
            mAnimator.SetTrigger("isClose");
        }
    }
}
