using System;

/// <summary>
/// マップ情報クラス（MapAPIClass.map）
/// </summary>
[Serializable]
public class MapClass{
	//マップタイプ 1:通常マップ それ以外:イベントマップ
	public int map_type;
	//BGMファイル名
	public string bgm;
	//背景ファイル名（カンマ区切り）
	public string background;
	//1画面に表示するステージ数
	public int stage_count;
	//キャラクターID
	public int character_id;
	//縦長背景フラグ
	public int is_long_bg;
	//ランキングフラグ
	public int isRanking;
	//達成報酬フラグ
	public int isAchieve;
	//ステージ情報配列
	public MapStage[] stage;
	//ブロック情報配列
	public MapBlock[] block;
}
