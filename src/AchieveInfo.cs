/*
 * Copies one achievement-reward record from a parsed SimpleJSON node into public fields. Numeric
 * keys are read with AsInt, while bonus_count is kept as a string.
 */
using System;
using SimpleJSON;

//達成報酬練背用クラス
public class AchieveInfo
{
	public int Id;
	public int Type;
	public int From;
	public string BonusName;
	public string BonusDesc;
	public string CardIconName;
	public string BonusCount;

	//Achieveの初期化
	public void Init(JSONNode data)
	{
		Id = data ["id"].AsInt;
		Type = data ["bonus_type"].AsInt;
		From = data["achieve_from"].AsInt;
		BonusName = (String)data["bonus_name"];
		BonusDesc = (String)data["bonus_desc"];
		CardIconName = (String)data["card_icon_name"];
		BonusCount = (String)data["bonus_count"];
	}
}
