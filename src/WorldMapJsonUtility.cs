using UnityEngine;

/// <summary>
/// WorldMapの生成に必要なJsonデータを格納するクラス
/// </summary>
/// <example>
/// 例（実データ）<br/>
/// {<br/>
///  "status": 0, // 0=成功<br/>
///  "world_map": [<br/>
///  {<br/>
///      "map_id": 1,    // Level配列の要素番号<br/>
///      "is_open": 0,   // 0：何もしない 1：開放解除 2：オーガ 3：その他マップ<br/>
///      "map_type": 1,  // ボタンの見た目用のタイプ<br/>
///      "sort_order": 2,<br/>
///      "banner_name": "バナー画像のアセットバンドル名",<br/>
///      "is_new": 1     // ボタン用のフラグ<br/>
///  },<br/>
/// ...<br/>
/// }
/// </example>
[System.Serializable]
public class WorldMapJsonUtility
{
    /// <summary>
    /// Fields are named exactly as the JSON keys shown above, so renaming one stops that key from
    /// being filled.
    /// </summary>
    public int status;          //読み込みステータス ０：成功
    public WorldMapData[] world_map;          //mapIDの配列
}

[System.Serializable]
public class WorldMapData
{
    public int map_id;       //MapParser.Gimmick.OgreLevel配列の保存番号
    public int is_open;        //０：なにもしない、１：三日月湖解放解除、２：オーガ、３：！（その他、マップに飛ぶタイプ）
    public int map_type;        //ボタンの色のタイプ。1：到達すると有償、2：到達すると無償、４：その他
    public int sort_order;      //ボタンの並びの順番
    public string banner_name;  //バナーで遷移するアセットバンドルの名前
    public int is_new;          //ＮＥＷ表示するならば１／お知らせ表示するならば２	
    /// <summary>
    /// This key is missing from the example. It is passed unchanged to GoMapScene when a banner is
    /// tapped.
    /// </summary>
    public string update_json;  //遷移時アンロックの更新Json
}
