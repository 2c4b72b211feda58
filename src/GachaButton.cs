/*
 * Holds one gacha button's settings, filled in from outside. On tap it copies them into a new
 * GachaData and hands that to the select window's confirmation.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャ選択画面の1回・10回ボタン
/// GachaSelecterが表示中のガチャの値を入れ、タップでGachaSelectWindowの確認ウィンドウを開く
/// </summary>
public class GachaButton : MonoBehaviour
{
    public int Type;
    public int ID;
    public int Price;
    public int Freq;
    public int Price_1;
    public int Price_10;

    [SerializeField]
    private GachaSelectWindow selectWindow;

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnTap);
    }

    public void OnTap()
    {
        // Every tap builds a new GachaData from plain int copies, so later changes to these fields
        // don't alter data already handed over.
        GachaData data = new GachaData();
        data.gachaId = ID;
        data.gachaType = Type;
        data.frequency = Freq;
        data.price = Price;
        data.price_1 = Price_1;
        data.price_10 = Price_10;
        selectWindow.ConfirmWinDisplay(data);
    }
}
