/*
 * Debug screen that previews gacha assets for one character and rarity. It validates three inputs,
 * builds four bundle names from them, and loads one audio clip and three sprites from the local
 * cache. Every load reads only from CachePath. A missing file adds a line to the error log, and a
 * failed sprite also gets a dummy image. isStart prevents overlapping runs, and the previous
 * assets are released at the start of each attempt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using multi;
using LoadAsset;
using torretroLib;

public class GachaDebugCtrl : MonoBehaviour 
{
    /// <summary>
    /// Suffixes for bundle names. The first three are appended to "character_rarity"; subvoiceStr
    /// goes between the character name and the subvoice ID.
    /// </summary>
    const string gachaNameStr           = "_name";
    const string gachavoicelineStr      = "_lines";
    const string skillcutinStr          = "_cutin";
    public const string subvoiceStr     = "_puzzle";

	[Header("入力関係")]
	public UnityEngine.UI.InputField SubVoiceInput;
	public Text CharacterInput;
    public Text RarityInput;
	public Text RarityIdxInput;

	[Header("その他")]
	public Text ErrorLog;

	public AudioSource SubVoiceSource;
	public Image SkillCutInImage;
	public Image GachaNameImage;
	public Image GachaVoiceLineImage;

	private bool isStart = false;
	private bool isInputOK = false;
		
	private void OnEnable()
	{
		ErrorLog.text = string.Empty;
		isStart = false;
	}

	public void GachaLoadStart()
	{
		if (isStart)
			return;
		
		isStart = true;
		isInputOK = true;
		ErrorLog.text = string.Empty;
		// Runs before validation, so even a rejected start empties the preview.
		resouceUnLoad();

		string subvoiceId=string.Empty;
        string character=string.Empty;
        string rarity=string.Empty;

		if(string.IsNullOrEmpty(SubVoiceInput.text))
		{
			ErrorLog.text += "SubVoiceIDが入力されていません。" + "\n";
			isInputOK = false;		
		}
		else
		{
			subvoiceId = SubVoiceInput.text;
		}

		// The placeholder "CharacterName" means nothing was picked; "Rarity" below works the same
		// way.
		if(CharacterInput.text.Equals("CharacterName"))
		{
			ErrorLog.text += "キャラクターが選択されていません" + "\n";
			isInputOK = false;
		}
		else
		{
			character = CharacterInput.text;
        }

        if (RarityInput.text.Equals("Rarity"))
        {
            ErrorLog.text += "レア度が選択されていません" + "\n";
            isInputOK = false;
        }
        else
        {
            // Rarity name and index are joined without a separator; for example, "r" and "2" give
            // "r2".
            rarity = RarityInput.text + RarityIdxInput.text;
        }

        if (isInputOK)
		{
            StartCoroutine(puzzleStartProcess(subvoiceId, character,rarity));
		}
		else
		{
			isStart = false;
		}
	}

    private IEnumerator puzzleStartProcess(string subvoiceId, string characterName, string rarity)
    {
        // Worked example: character "a", rarity "r2" and subvoice ID "3" give the sub voice
        // "a_puzzle3", the cut-in "a_r2_cutin", the name "a_r2_name" and the lines "a_r2_lines".
        string character = characterName +"_"+ rarity;

        string subvoiceName = characterName + subvoiceStr + subvoiceId;
        string cutinName = character + skillcutinStr;
        string gachaName = character + gachaNameStr;
        string gachaVoiceLineName = character + gachavoicelineStr;

        // The loads run one at a time. Failures only log, so isStart is cleared after all four
        // return either way.
        yield return StartCoroutine(loadAudioData(subvoiceName));
        yield return StartCoroutine(loadSpriteData(cutinName, SkillCutInImage));
        yield return StartCoroutine(loadSpriteData(gachaName, GachaNameImage));
        yield return StartCoroutine(loadSpriteData(gachaVoiceLineName, GachaVoiceLineImage));

        isStart = false;
    }

    private IEnumerator loadAudioData(string fileName)
	{
		using (WWW www = new WWW ("file://"+SceneDataManager.Instance.GameData.CachePath + fileName))
		{
			yield return www;
			// Only an empty error counts as success. A null bundle with no error leaves the clip
			// cleared and logs nothing.
			if(string.IsNullOrEmpty(www.error))
			{
				var bundle = www.assetBundle;
				// ここで参照を使う
				if (bundle != null)
				{		
					// AudioClipのロード
					var clip = bundle.LoadAsset<AudioClip>(string.Format ("{0}.mp3", fileName));
					SubVoiceSource.clip = clip;
					bundle.Unload(false);
				}
			}
			else
			{
				ErrorLog.text += fileName +" が見つかりませんでした" + "\n";
			}
		}
	}

	private IEnumerator loadSpriteData(string fileName, Image img)
	{
		using (WWW www = new WWW ("file://"+SceneDataManager.Instance.GameData.CachePath + fileName))
		{
			yield return www;
			if(string.IsNullOrEmpty(www.error))
			{
				var bundle = www.assetBundle;
				// ここで参照を使う
				if (bundle != null)
				{		
					// Spriteのロード
					var sprite = bundle.LoadAsset<Sprite>(string.Format ("{0}.png", fileName));
                    img.sprite = sprite;
                    // Resizes the Image to the sprite's own pixel size.
                    img.SetNativeSize();
                    bundle.Unload(false);
				}
			}
			else
			{
				ErrorLog.text += fileName +" が見つかりませんでした" + "\n";
				img.sprite = Resources.Load<Sprite>("dummy");
			}
			img.color = Color.white;
		}
	}


	/// <summary>
	/// References are dropped first so that UnloadUnusedAssets can free the previous clip and
	/// sprites.
	/// </summary>
	private void resouceUnLoad()
	{
		SubVoiceSource.clip = null;
        SkillCutInImage.sprite = null;
        GachaNameImage.sprite = null;
        GachaVoiceLineImage.sprite = null;
        Resources.UnloadUnusedAssets();
	}

}
