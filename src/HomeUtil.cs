/*
 * Static helpers for the home screen: one loads a window prefab from Resources and attaches a
 * clone under a given parent, another frees unused assets and managed memory, and several
 * properties build WWWForm request bodies. Each form property builds a new form on every get. Each
 * form carries the player's uid, read from the SceneDataManager singleton, plus a JSON string in a
 * "params" field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using LitJson;

public class HomeUtil : MonoBehaviour
{
	public const string DAILY_WIN = "DailyLoginBonusWindowParent";
	public const string CHAIN_WIN = "ChainBonusWindowParent";
	public const string BIRTH_WIN = "BirthDayWindowParent";
	public const string OPTION_WIN = "Option";
	public const string STORYDL_WIN = "StoryWarningWinParent";
	public const string HOMETUTORIAL_WIN = "HomeTutorial";
	public const string PUZZLERESTART_WIN = "PuzzleRestartWinParent";

	public const string HOMEBG_DEF_M = "def_bg_m";
	public const string HOMEBG_DEF_AF = "def_bg_af";
	public const string HOMEBG_DEF_E = "def_bg_e";

	/// <summary>
	/// Loads Prefabs/win/&lt;fileName&gt;, clones it under t with worldPositionStays false so it
	/// keeps its local layout, then sets its sibling index. It returns the clone's T component, or
	/// null if the prefab is missing.
	/// </summary>
	public static T CreatePrefab<T>(string fileName, Transform t, int sibling = 100) where T : UnityEngine.Object
	{
		GameObject obj = Resources.Load<GameObject>("Prefabs/win/" + fileName);
		if (obj == null)
		{
			Debug.LogError("<color=\"red\">Fail to Load " + fileName + "</color>");
			return null;
		}
		var copy = Instantiate<GameObject>(obj);
		copy.transform.SetParent(t, false);
		copy.transform.SetSiblingIndex(sibling);

		return copy.GetComponent<T>();
	}

	public static void HomeGCCollect()
	{
		Resources.UnloadUnusedAssets();
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
	}

	public static WWWForm HomeAPIForm
	{
		get
		{
			WWWForm form = new WWWForm();
			JsonData data = new JsonData();
			data[String.Empty] = String.Empty;
			form.AddField("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
			form.AddField("params", data.ToJson());
			return form;
		}
	}

	public static WWWForm GachaAPIForm
	{
		get
		{
			WWWForm form = new WWWForm();
			JsonData data = new JsonData();
			data[String.Empty] = String.Empty;
			form.AddField("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
			form.AddField("params", data.ToJson());
			return form;
		}
	}

	private class sendobj
	{
		public int isAll;
		public int[] uuid = new int[1];
	}

	public static WWWForm ManageGetAllForm
	{
		get
		{
		WWWForm form = new WWWForm();
		JsonData data = new JsonData();
		data["uuid"] = 0;
		data["isAll"] = 1;
		form.AddField("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
		form.AddField("params", data.ToJson());
		return form;
		}
	}

	public static WWWForm PresentGetAllForm
	{
		get
		{
		WWWForm form = new WWWForm();
		JsonData data = new JsonData();
		data["isAll"] = 1;
			sendobj obj = new sendobj();
			obj.isAll = 1;
			form.AddField("uid", torretroLib.SingletonMonoBehaviour<multi.SceneDataManager>.Instance.PlayerData.Uid);
			// Serializing sendobj yields {"isAll":1,"uuid":[0]}, because uuid defaults to a
			// one-element zero array.
			form.AddField("params", JsonMapper.ToJson(obj));
			return form;
		}
	}

}
