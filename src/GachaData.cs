/// <summary>
/// ガチャボタンから確認ウィンドウへ渡す1回分のガチャ情報
/// price は今回の回数の金額、price_1 と price_10 は1回・10回の金額
/// </summary>
public class GachaData
{
    public int gachaId;
    public int gachaType;
    public int frequency;
    public int price;
    public int price_1;
    public int price_10;
}
