/*
 * Static per-gacha settings (id, type, draw count, single and ten-draw prices) plus the last JSON
 * response and a repeat flag, shared across scenes.
 */
using UnityEngine;
using SimpleJSON;

public class Gacha2DataManager : MonoBehaviour {//-----------ここから下はガチャごとに違う
    public static int Id = 2;//-------------------ガチャのID
    public static int gachaType = 2;//-------------ガチャの種類
    public static int frequency = 10;//-------------連続回数
    public static int price_1 = 100;//--------１回の金額
    public static int price_10 = 1000;//--------10回の金額

    public static JSONNode response = new JSONNode();
    public static bool repeated = false;        //もう一回ガチャするかどうか
}
