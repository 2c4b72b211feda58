/*
 * Serves gacha sprites and voice clips from static dictionaries keyed by asset name plus a suffix,
 * and loads sound effects and prefabs directly from Resources. Each dictionary lookup returns null
 * when its key is absent. Nothing here fills the dictionaries, so they must be populated before
 * the getters run, and their contents are shared across the whole app.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Gacha
{
	public class Gacha2LoadManager : MonoBehaviour
	{
		/// <summary>
		/// Keys include the suffix the getters append, such as "_iconl" or "_cutin".
		/// </summary>
		public static Dictionary<string, Sprite> CardIconl = new Dictionary<string, Sprite>();
		public static Dictionary<string, Sprite> CardIconlName = new Dictionary<string, Sprite>();
		public static Dictionary<string, Sprite> CardCutin = new Dictionary<string, Sprite>();
		public static Dictionary<string, Sprite> CutinName = new Dictionary<string, Sprite>();
		public static Dictionary<string, Sprite> CharaLine = new Dictionary<string, Sprite>();
		public static Dictionary<string, Sprite> KikyuImg = new Dictionary<string, Sprite>();
		public static Dictionary<string, Sprite> GachaTamaImg = new Dictionary<string, Sprite>();
		public static Dictionary<string, AudioClip> WaveFile = new Dictionary<string, AudioClip>();

		public static Sprite GetCharacterImage()
		{
			// A current name of "x" looks up "x_cutin".
			string key = Gacha2Manager.currentCharacterName + "_cutin";
			Sprite result = null;
			if (CardCutin.ContainsKey(key))
			{
				result = CardCutin[key];
			}
			return result;
		}

		public static Sprite GetCharacterName()
		{
			string key = Gacha2Manager.currentCharacterName + "_name";
			Sprite result = null;
			if (CutinName.ContainsKey(key))
			{
				result = CutinName[key];
			}
			return result;
		}

		public static Sprite GetCharacterLine(string fileName)
		{
			string key = fileName + "_lines";
			Sprite result = null;
			if (CharaLine.ContainsKey(key))
			{
				result = CharaLine[key];
			}
			return result;
		}

		public static Sprite GetPartySprite(int id)
		{
            Debug.Log("ID : " + id);
            Debug.Log("iconL = " + Gacha2PartyManager.GetCardFromId(id).SystemName + "_iconl");
			// The card id is turned into its SystemName, so "x" becomes "x_iconl";
			// GetPartyNameSprite uses the same name with "_iconl_name".
			string key = Gacha2PartyManager.GetCardFromId(id).SystemName + "_iconl";
			Sprite result = null;
			if (CardIconl.ContainsKey(key))
			{
				result = CardIconl[key];
			}
			return result;
		}

		public static Sprite GetPartyNameSprite(int id)
		{
			string key = Gacha2PartyManager.GetCardFromId(id).SystemName + "_iconl_name";
			Sprite result = null;
			if (CardIconlName.ContainsKey(key))
			{
				result = CardIconlName[key];
			}
			return result;
		}

		public static Sprite GetGachaTama(string fileName)
		{
			Sprite result = null;
			if (GachaTamaImg.ContainsKey(fileName))
			{
				result = GachaTamaImg[fileName];
			}
			return result;
		}

		public static AudioClip GetCharacterVoice(string waveFileName)
		{
			AudioClip result = null;
			if (WaveFile.ContainsKey(waveFileName))
			{
				result = WaveFile[waveFileName];
			}
			return result;
		}

		public static AudioClip GetSystemSE(string fileName)
		{
			// Loads from Resources on every call instead of reading a cached table.
			return Resources.Load<AudioClip>("Audio/Gacha/" + fileName);
		}

		public static Sprite GetKikyuu()
		{
			// Integer Random.Range excludes the upper bound, so index runs from 0 to 5 and picks
			// one of the first six kikyuID entries.
			int index = Random.Range(0, 6);
			Sprite result = null;
			if (KikyuImg.ContainsKey(Gacha2Manager.kikyuID[index]))
			{
				result = KikyuImg[Gacha2Manager.kikyuID[index]];
			}
			return result;
		}

		public static GameObject GetPrefab(string name)
		{
			// The path is relative to a Resources folder; an asset there that is not a GameObject
			// makes the cast throw.
			return (GameObject)Resources.Load("Gacha/" + name);
		}
	}
}
