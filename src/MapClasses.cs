/*
 * Defines the serializable data shapes for the map API. These are a response with one map, an
 * event list and a status, plus stage, target, block, drop-card, event and achievement records.
 * Integer fields such as isClear, isRelease and is_bonus are compared with 1 by the map button
 * code. RankingInfo is instead filled by hand from a SimpleJSON node, copying the top, my and
 * bonus arrays into Ranks and bonus objects.
 */
using System;
using UnityEngine;
using torretroLib;
using LitJson;
using SimpleJSON;

/// <summary>
/// マップAPI用JSONデータクラス
/// </summary>
[Serializable]
public class MapAPIClass{
	//マップ情報
	public MapClass map;
	//イベント情報配列
	public MapEventClass[] eventList;
	//ステータス
	public int status;
}
/// <summary>
/// ステージ情報クラス
/// </summary>
[Serializable]
public class MapStage{
	//ステージID
	public int id;
	//ステージ位置X
	public int posX;
	//ステージ位置Y
	public int posY;
	//ステージ順序
	public int no;
	//ステージタイプ
	public int type;
	//制限数
	public int limit;
	//消費ハート数
	public int costHeart;
	//クリアフラグ
	public int isClear;
	//会話フラグ
	public int isConversation;
	//コンティニュー時のクリスタル
	public int continue_crystal;
	//リスタートフラグ
	public int isRestart;
	//リスタートターン数
	public int restart_turn;
	//ハイスコア
	public int hiScore;
	//獲得星数
	public int star;
	//ドロップカード
	public string dropCard;
	//ステージ開始時ターゲットの数
	public MapTarget[] target;
	//ボーナスステージ
	public int is_bonus;
	//ボスの名前
	public string boss_name;
	//次のチェックポイント
	public int next_check_point;
	//目標表示メッセージ
	public string target_message;
	//現在のステージギミック
	public string stage_gimic_id;
	//マップ入場時ギミック演出ID
	public int main_gimic_id;

	//開始演出先ステージID
	public int idx;

}

/// <summary>
/// ターゲット情報クラス
/// </summary>
[Serializable]
public class MapTarget{
	//ターゲットID
	public int id;
	//ターゲット数量
	public int value;
}

/// <summary>
/// マップブロック情報クラス
/// </summary>
[Serializable]
public class MapBlock{
	//ブロックID
	public int id;
	//ブロックアイコン位置X
	public int posX;
	//ブロックアイコン位置Y
	public int posY;
	//獲得星数
	public int star;
	//クリスタル
	public int crystal;
	//開放フラグ
	public int isRelease;
	//会話フラグ
	public int isConversation;
	//会話StoryID
	public string conversationFile;
	//BGMファイル名
	public string bgm;
	//エンドロールフラグ
	public int isEndroll;
}



/// <summary>
/// 入手可能ドロップカード情報
/// </summary>
[Serializable]
public class MapDropCard{

	///ドロップカードID
	public int id;
	//ドロップカードシステム名
	public string systemName;
}

/// <summary>
/// マップ情報
/// </summary>
[Serializable]
public class MapEventClass{

	//マップ情報ID
	public int id;
	//イベントイメージ画像
	public string eventImage;
	//獲得イベントポイント
	public int eventPoint;
	//消費EP
	public int costEventPoint;
	//マップ初期化処理ID
	public string event_dialogue;
	//親マップ情報ID
	public int event_group_id;
	//親マップ情報から入場するノード
	public int event_group_map_in;
	//デフォルトの背景
	public string default_bg;
	//デフォルトのBGM
	public string default_bgm;
	//達成報酬在庫
	public MapAchieve[] achieve;
}

/// <summary>
/// 達成報酬データ
/// </summary>
[Serializable]
public class MapAchieve{

	//達成報酬ID
	public int id;
	//どのイベントから得られる報酬
	public int achieve_from;
	//ボーナス名
	public string bonus_name;
	//ボーナス説明文
	public string bonus_desc;
	//ボーナスType
	public int bonus_type;
	//カードアイコン名
	public string card_icon_name;
	//報酬数量
	public int bonus_count;
}

//ランキング情報
public class RankingInfo 
{
	/// <summary>
	/// Sized by however many entries "top" holds, so the length is not fixed at ten.
	/// </summary>
	public Ranks[] RankTop10;
	/// <summary>
	/// One Ranks per element of "my", so this can hold several rows or none.
	/// </summary>
	public Ranks[] MyRank;
	public bonus[] Bonusdata;

	//JSONからランキング情報を初期化
	public void Init(JSONNode data)
	{
		//上位ランキング
		JSONNode top = data["top"];
		// Each array is allocated at its node's Count and filled index by index, so an empty list
		// gives a zero-length array.
		int topCount = top.Count;
		RankTop10 = new Ranks[topCount];
		for (int i = 0; i < topCount; i++)
		{
			JSONNode node = top[i];
			// Arguments follow the constructor's order: eventPoint and systemName are passed as
			// strings, and isMy comes last.
			RankTop10[i] = new Ranks(node["rank"].AsInt, node["uid"].AsInt, (String)node["playerName"], node["icon"].AsInt, (String)node["eventPoint"], (String)node["systemName"], node["isMy"].AsInt);
		}

		//自分のランキング
		JSONNode my = data["my"];
		int myCount = my.Count;
		MyRank = new Ranks[myCount];
		for (int i = 0; i < myCount; i++)
		{
			JSONNode node = my[i];
			MyRank[i] = new Ranks(node["rank"].AsInt, node["uid"].AsInt, (String)node["playerName"], node["icon"].AsInt, (String)node["eventPoint"], (String)node["systemName"], node["isMy"].AsInt);
		}

		//ランキング報酬
		JSONNode bonusList = data["bonus"];
		int bonusCount = bonusList.Count;
		Bonusdata = new bonus[bonusCount];
		for (int i = 0; i < bonusCount; i++)
		{
			JSONNode node = bonusList[i];
			// The description comes from the bounsDesc key, and systemName is stored as
			// CardIconName. bonusCount is read as an int here, unlike AchieveInfo's string
			// BonusCount.
			Bonusdata[i] = new bonus(node["rankFrom"].AsInt, node["rankTo"].AsInt, (String)node["bonusName"], (String)node["bounsDesc"], node["bonusId"].AsInt, node["bonusType"].AsInt, node["bonusCount"].AsInt, (String)node["systemName"]);
		}
	}

	/// <summary>
	/// One leaderboard row, with isMy held as an int flag and the event point kept as text.
	/// </summary>
	public class Ranks
	{
		public int Rank;
		public int Uid;
		public int isMy;
		public string PlayerName;
		public int Icon;
		public string Eventpoint;
		public string SystemName;
		/// <summary>
		/// The parameter order differs from the field order: ismy is the last argument.
		/// </summary>
		public Ranks(int rank,int uid,string playername,int icon,string eventpoint,string systemname,int ismy)
		{
			Rank = rank;
			Uid = uid;
			PlayerName = playername;
			Icon = icon;
			Eventpoint = eventpoint;
			SystemName = systemname;
			isMy = ismy;
		}
	}
	/// <summary>
	/// One reward tier covering the ranks from RankFrom through RankTo.
	/// </summary>
	public class bonus
	{
		public int RankFrom; //順位開始ランキング
		public int RankTo; //順位終了ランキング
		public string BonusName;//ボーナス名
		public string BonusDesc;//ボーナス説明文
		public int BonusId; //ボーナスID
		public int BonusType; // ボーナスタイプ
		public int BonusCount; // ボーナス数
		public string CardIconName; // サムネイル用システムネーム
		/// <summary>
		/// The systemname parameter is what fills CardIconName.
		/// </summary>
		public bonus(int rankfrom,int rankto, string bounsname,string bounsdesc, int bonusid, int bonustype, int bonuscount, String systemname)
		{
			RankFrom = rankfrom;
			RankTo = rankto;
			BonusName = bounsname;
			BonusDesc = bounsdesc;
			BonusId = bonusid;
			BonusType = bonustype;
			BonusCount = bonuscount;
			CardIconName = systemname;
		}
				
	}
}
