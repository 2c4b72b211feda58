/*
 * Fills the confirmation window with the currency type, draw count, owned amount, price and
 * remaining balance, then animates it open. When owned is below price, it shows the shortage
 * marker and disables OK.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャ確認ウィンドウ
/// 回数・所持数・消費数を表示し、所持数が足りないときはOKボタンを押せなくする
/// OKボタンの処理は画面ごとにつなぐ（ガチャ選択：GachaSelectWindow.GOGachaScene、結果画面：Gacha2PartyButton.OnTapOK）
/// </summary>
public class GachaConfirm : MonoBehaviour
{
    public WindowAnimation win;
    public Text typeText;
    public Text freqText;
    public Text ownedText;
    public Text priceText;
    public Text afterText;
    /// <summary>
    /// 足りないときに出す表示
    /// </summary>
    public GameObject shortage;
    public Button okButton;

    /// <summary>
    /// type 1:エビ 2:クリスタル
    /// </summary>
    public void OnDisplay(int type, int freq, int owned, int price)
    {
        // Equal amounts count as enough: owning 300 at price 300 enables OK and shows 0 left.
        // Owning 299 leaves the after field empty.
        bool enough = owned >= price;
        typeText.text = (type == 1) ? "エビ" : "クリスタル";
        freqText.text = freq + "回";
        ownedText.text = owned.ToString();
        priceText.text = price.ToString();
        afterText.text = enough ? (owned - price).ToString() : string.Empty;
        shortage.SetActive(!enough);
        setInteractive(enough);
        win.Init();
        win.WindowOpenAnimation();
    }

    public void Close()
    {
        win.WindowCloseAnimation();
    }

    public void setInteractive(bool interactive)
    {
        okButton.interactable = interactive;
    }
}
