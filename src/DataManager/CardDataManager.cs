/*
 * Turns a JSON array of owned cards into Card objects and stores them in a dictionary inside a
 * ScriptableObject asset. Each Card can also carry a SubSkill and a LeaderSkill, parsed from
 * nested objects. Init must run before any getter: it clears the table and refills it, keyed by
 * each entry's master data id. The getters then read that table, either by id or by building fresh
 * lists of every stored card or SystemName.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

namespace DataManager {
	/// <summary>
	/// サブスキル(PC・ステータス)
	/// </summary>
	public class SubSkill
	{
		/// <summary>サブスキルID</summary>
		public int		Id;
		/// <summary>サブスキル名</summary>
		public string	Name;
		/// <summary>サブスキル表示名</summary>
		public string	Desc;
		/// <summary>スキルレベル</summary>
		public int		Level;
		/// <summary>スキルタイプ([0]HP,[1]AP,[2]PT,[3]PAP[4]PDP,[5]PHP,[6]RHP,[7]率アップ[8]限界突破UP)</summary>
		public int		type;
		/// <summary>スキル効果値</summary>
		public int		Value = 0;
		/// <summary>再キャスト個数</summary>
		public int		Recast;
		/// <summary>仲間スキルの効果説明(説明)</summary>
		public string	Effect;
		/// <summary>サブスキルアイコンの番号</summary>
		public string	icon;
		/// <summary>スキル発動ギミック(ギミックID,効果値)</summary>
		public int[] gimmickID;

		public SubSkill(JSONNode data)
		{
			Id		= data["id"].AsInt;
			Name	= data["name"];
			Desc	= data["desc"];
			Level	= data["level"].AsInt;
			type	= data["type"].AsInt;
			Value	= data["value"].AsInt;
			Recast	= data["recast"].AsInt;
			icon	= data["icon"];
			Effect	= data["effect"];

			// The JSON key is spelled gimic_id. gimmickID stays null when that value is absent or
			// empty.
			string gimmicks = data["gimic_id"];

			if (!string.IsNullOrEmpty(gimmicks))
			{
				// Splits the comma-separated list, so "12,300" becomes {12, 300}.
				var item = gimmicks.Split(char.Parse(","));
				if (item != null)
				{
					gimmickID = new int[item.Length];

					for( int i = 0 ; i < item.Length ; i++ )
					{
						// int.Parse throws FormatException on any non-numeric item. A blank item
						// left by a trailing comma, as in "12,", also throws, so the whole
						// SubSkill, and the Card holding it, fails to build.
						gimmickID[i]	= int.Parse(item[i]);
					}
				}
			}
		}
	}

	/// <summary>
	/// リーダースキル(効果)
	/// </summary>
	public class LeaderSkill
	{
		/// <summary>リーダースキルID</summary>
		public int		Id;
		/// <summary>リーダースキル名</summary>
		public string	Name;
		/// <summary>リーダースキル表示名</summary>
		public string	Desc;
		/// <summary>スキルレベル</summary>
		public int		Level;
		/// <summary>スキルタイプ(HP・AP・PDP・PAP(他5種))</summary>
		public int		type;
		/// <summary>スキル効果値</summary>
		public int		Value;
		/// <summary>再キャスト個数</summary>
		public int		Recast;
		public string	icon;
		/// <summary>仲間スキルの効果説明</summary>
		public string	Effect;

		/// <summary>
		/// Same field mapping as SubSkill, minus the gimmick list.
		/// </summary>
		public LeaderSkill(JSONNode data)
		{
			Id		= data["id"].AsInt;
			Name	= data["name"];
			Desc	= data["desc"];
			Level	= data["level"].AsInt;
			type	= data["type"].AsInt;
			Value	= data["value"].AsInt;
			Recast	= data["recast"].AsInt;
			icon	= data["icon"];
			Effect	= data["effect"];
		}
	}

	public class Card {
		/// <summary>カードごとの固有ID(ユニークID)</summary>
		public	int				Uuid;
		/// <summary>カードのマスターデータID</summary>
		public	int				Id;
		/// <summary>カード作成時間(時刻)</summary>
		public	DateTime		CreatedTime;
		/// <summary>所属</summary>
		public	int				affiliation;
		/// <summary>カード名</summary>
		public	string			Name;
		/// <summary>書式カード名(カードが表示される前の保管データの名前)</summary>
		public	string			SystemName;
		/// <summary>キャラクターのID</summary>
		public	int				CharacterID;
		/// <summary>ストーリー(イベント)のステータス([0,1,2]未獲得,完了開放状態,未完の状態)</summary>
		public	int				StoryStatus;
		/// <summary>レアリティ</summary>
		public	int				Rarity;
		/// <summary>現在のレベル</summary>
		public	int				Level;
		/// <summary>レベル限界</summary>
		public	int				LevelMax;
		/// <summary>経験値</summary>
		public	int				Exp;
		/// <summary>次のレベル</summary>
		public	int				ExpNext;
		/// <summary>次の最初の経験値</summary>
		public	int				ExpStart;
		/// <summary>サブスキル(PC・ステータス)</summary>
		public	SubSkill		SubSkill;
		/// <summary>リーダースキル(効果）</summary>
		public	LeaderSkill		LeaderSkill;
		/// <summary>凸の数</summary>
		public	int				OverLapCount;
		/// <summary>シナリオのレベルの設定値</summary>
		public	int				CardScenarioLevel;
		/// <summary>シナリオのタイトルの表示名</summary>
		public	string			CardScenariolTitle;
		/// <summary>ボイスを喋らせるレベルの設定値</summary>
		public	int				VoiceScenarioLevel;
		/// <summary>ボイスの名前(保管データの名前)</summary>
		public	string			VoiceScenarioTitle;
		/// <summary>スキルボイスの名前</summary>
		public	string			SubVoice;
		/// <summary>イベント相性のExスキルID</summary>
		public	int				EventSkill_ID;

		/// <summary>
		/// JSONを引数に注入する(JSON形式のデータから参照する)
		/// </summary>
		/// <param name="data">JSON形式のデータ</param>
		public Card(JSONNode data) {
			Uuid			= data["uuid"].AsInt;
			Id				= data["id"].AsInt;
			// DateTime.Parse throws if createdTime is missing or not a parsable date string, which
			// aborts CardDataManager.Init for the whole list.
			CreatedTime		= DateTime.Parse(data["createdTime"]);
			affiliation		= data["affiliation"].AsInt;
			Name			= data["name"];
			SystemName		= data["systemName"];
			CharacterID		= data["characterId"].AsInt;
			StoryStatus		= data["storyStatus"].AsInt;
			Rarity			= data["rarity"].AsInt;
			Level			= data["level"].AsInt;
			LevelMax		= data["levelMax"].AsInt;
			Exp				= data["exp"].AsInt;
			ExpNext			= data["expNext"].AsInt;
			ExpStart		= data["expStart"].AsInt;
			SubVoice		= data["skill_wave_file"];

			// A skill is built only when its key holds a JSON object; otherwise the field stays
			// null, so callers must null-check SubSkill and LeaderSkill.
			SubSkill		= ((data["subSkill"].AsObject != null)	? new SubSkill(data["subSkill"])	: null);
			LeaderSkill		= ((data["leaderSkill"].AsObject != null)	? new LeaderSkill(data["leaderSkill"])	: null);
			OverLapCount		= data["overlapCount"].AsInt;
			CardScenarioLevel	= data["card_scenario_level"].AsInt;
			CardScenariolTitle	= data["card_scenario_title"];
			VoiceScenarioLevel	= data["voice_scenario_level"].AsInt;
			VoiceScenarioTitle	= data["voice_scenario_title"];
			// Falls back to 0 when the node reports no event_skill_id.
			EventSkill_ID       = ((data["event_skill_id"] != null) ? data["event_skill_id"].AsInt : 0);
		}
	}

	/// <summary>
	/// カードデータ全体を管理するクラス
	/// </summary>
	[CreateAssetMenu]
	public class CardDataManager : ScriptableObject {
		/// <summary>
		/// dictionaryでデータを一時的に保管しておくテーブル
		/// </summary>
		private Dictionary<int, Card> card = new Dictionary<int, Card>();

		/// <summary>
		/// 取得したデータをそれぞれクラスに注入し、個別のカードCardに注入して整理する
		/// </summary>
		/// <param name="data">JSON形式のデータ</param>
		public void Init(JSONNode data) {
			// Count is the number of array entries; an empty array leaves the table empty.
			int max = data.Count;
			// Clearing first makes each call a full replacement of the table rather than a merge.
			card.Clear();
			
			// カード情報をcardに格納
			for (int i = 0; i < max; ++i) {
				// Cards are keyed by master data id, not Uuid, so Dictionary.Add throws
				// ArgumentException if two entries share an id.
				int id = data[i]["id"].AsInt;
				card.Add(id, new Card(data[i]));
			}
		}

		/// <summary>
		/// カードIDでカードを取得するメソッド
		/// </summary>
		/// <param name="id">キーのカードのID</param>
		/// <returns>sigle card information</returns>
		public Card GetCard(int id) {
			// The indexer throws KeyNotFoundException for an id that Init did not store; there is
			// no null return.
			return card[id];
		}

		/// <summary>
		/// 全ての所持カードを取得するメソッド
		/// </summary>
		/// <returns>all card information</returns>
		public List<Card> GetCardAll() {
			// Builds a new list on each call, so changing it does not touch the table. The order
			// follows the dictionary's enumeration.
			List<Card> returnList = new List<Card>();
			foreach(var item in card){
				returnList.Add(item.Value);
			}

			return returnList;
		}

		/// <summary>
		/// 現在所持枚数を取得
		/// </summary>
		/// <returns>the number of holding card</returns>
		public int CurCardNum() {
			// Counts entries in the table, which are the distinct master ids stored by Init.
			return card.Count;
		}

		/// <summary>
		/// 格納したデータからカードIDで保管データ名を返す
		/// </summary>
		/// <param name="id">カードID</param>
		/// <returns>system(save data) name of single card</returns>
		public string GetSystemName(int id) {
			// Throws KeyNotFoundException, like GetCard, when the id is absent.
			return card[id].SystemName;
		}

		/// <summary>
		/// 全カードの保管データ書式名を取得する
		/// </summary>
		/// <returns>system names of all card</returns>
		public List<string> GetSystemNameAll() {
			// Uses the same enumeration as GetCardAll, so index i here matches index i there while
			// the table is unchanged.
			List<string> returnList = new List<string>();
			foreach (var item in card) {
				returnList.Add(item.Value.SystemName);
			}

			return returnList;
		}
    }
}
