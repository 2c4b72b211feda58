/*
 * Debug screen that previews background art. On enable it loads the background table into a lookup
 * keyed by ID and fills the dropdown from it. Starting a run looks up the chosen ID and loads its
 * six images one after another. Each image comes from a local cache file when one exists;
 * otherwise it is fetched from the file server, and the download is then written to the cache. The
 * isStart flag blocks a second run until all six loads finish or input validation fails.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using multi;
using LoadAsset;
using torretroLib;

public class BackgroundDebugCtrl : MonoBehaviour 
{
	private BackgroundMaster selectBgInfo = null;
	/// <summary>
	/// Kept across re-enables. Because an ID already present is skipped, enabling again adds no
	/// repeated dropdown options.
	/// </summary>
	private Dictionary<int, BackgroundMaster> bgTable = new Dictionary<int, BackgroundMaster>();

	[Header("入力関係")]
	public Dropdown bgIDDropDown;
	public Text BackGroundID;

	public Image MorningImage;
	public Image EveningImage;
	public Image NightImage;
	public Image MidNightmage;
	public Image MiniImage;
	public Image SampleImage;

	[Header("その他")]
	public Text ErrorLog;

	private bool isStart = false;
	private bool isInputOK = false;
		
	private void OnEnable()
	{
		// Resets the busy flag on every enable, so a run that never reached its end does not keep
		// the start button locked.
		isStart = false;
		ErrorLog.text = string.Empty;
		StartCoroutine(loadBackgroundTable());
	}

	private IEnumerator loadBackgroundTable()
	{
		BackgroundTable backgroundList = new BackgroundTable();
		yield return StartCoroutine(backgroundList.Load(this));
		foreach (var bg in backgroundList.All)
		{
			if (!bgTable.ContainsKey(bg.Id))
			{
				bgTable.Add(bg.Id, bg);
				bgIDDropDown.options.Add(new Dropdown.OptionData(bg.Id.ToString(), null));
			}
		}			
	}
	
	public void BackGroundStart()
	{
		if (isStart)
			return;
		
		isStart = true;
		isInputOK = true;
		ErrorLog.text = string.Empty;

		string selectID=string.Empty;

		// The label still reading "ID" means no entry was picked.
		if (BackGroundID.text.Equals("ID"))
		{
			ErrorLog.text += "IDが選択されていません。" + "\n";
			isInputOK = false;
		}
		else
		{
			selectID = BackGroundID.text;
		}

		if (isInputOK)
		{
			StartCoroutine(BackGroundStartProcess(selectID));
		}
		else
		{
			isStart = false;
		}
	}

	private IEnumerator BackGroundStartProcess(string backGround)
	{
		// The selected text is parsed back into the integer key that loadBackgroundTable used.
		selectBgInfo = bgTable[int.Parse(backGround)];

		// Each load is awaited before the next, so images fill in order and isStart clears only
		// after the last one.
		yield return StartCoroutine(loadBackGroundData(selectBgInfo.Morning_file, MorningImage));
		yield return StartCoroutine(loadBackGroundData(selectBgInfo.Evening_file, EveningImage));
		yield return StartCoroutine(loadBackGroundData(selectBgInfo.Night_file, NightImage));
		yield return StartCoroutine(loadBackGroundData(selectBgInfo.Midnight_file, MidNightmage));
		yield return StartCoroutine(loadBackGroundData(selectBgInfo.Mini_name, MiniImage));
		yield return StartCoroutine(loadBackGroundData(selectBgInfo.Sample_name, SampleImage));

		isStart = false;

	}

	private IEnumerator loadBackGroundData(string fileName, Image img)
	{
		// The path is a plain concatenation, so CachePath must already end with a separator.
		if(System.IO.File.Exists(SceneDataManager.Instance.GameData.CachePath+fileName))
		{
			using (WWW www = new WWW ("file://"+SceneDataManager.Instance.GameData.CachePath +fileName))
			{
				yield return www;
				var bundle = www.assetBundle;
				// ここで参照を使う
				if (bundle != null)
				{	
					// Spriteのロード
					var sprite = bundle.LoadAsset<Sprite>(string.Format ("{0}.png", fileName));
					img.sprite = sprite;
					img.GetComponentInChildren<Text>().text=string.Empty;
					// Unload(false) frees the bundle but keeps the loaded sprite, which the Image
					// still shows.
					bundle.Unload(false);
				}
				// The Image is set to opaque white even when the bundle was null.
				img.color = Color.white;
			}
		}
		else
		{
			// A name absent from the file table gets a dummy sprite and a label showing the name,
			// and no download is tried.
			if(DLManager.FileTableContaints(fileName)==false)
			{
				img.sprite = Resources.Load<Sprite>("Sprite/dummy_target");
				img.GetComponentInChildren<Text>().text="FileTableに存在しない : "+ fileName;
				yield break;
			}
			
			var uri = DLManager.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(fileName));
			
			using (WWW server = new WWW(uri))
			{
				yield return server;
				var bundle = server.assetBundle;
				// ここで参照を使う
				if (bundle != null)
				{		
					// Spriteのロード
					img.sprite = bundle.LoadAsset<Sprite>(string.Format ("{0}.png", fileName));
					img.GetComponentInChildren<Text>().text=string.Empty;
					yield return img;

					// The raw downloaded bytes are cached under the file name, so the next load of
					// this name takes the local branch above.
					DLManager.CacheSave(fileName, server.bytes);						

					bundle.Unload(false);
				}
				img.color = Color.white;
			}
		}
	
	}
}
