/*
 * Shows a party's leader skill, each member's sub skill and their character icons in an animated
 * window. OpenWindow picks the party by index from the scene data, and OpenSkillWindow
 * re-initialises the window, plays the open sound, fills in the data and starts the open
 * animation. Each icon comes from the local cache when its file exists, or else from an asset
 * bundle downloaded with WWW that is then registered with FileMoveWatcher. Member icons load one
 * after another in a coroutine, and each member's sub skill is filled in after that member's icon
 * request ends. CloseSkillWindow plays the close sound, animates the window shut and clears the
 * icons.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DataManager;
using multi;

namespace PartySelectScene
{
	public class SkillExplanationWindow : MonoBehaviour
	{
		/// <summary>
		/// setData reads this many entries from party.member, SubSkills and CharacterImage, so each
		/// of them needs at least this many.
		/// </summary>
		public int NumberOfMember = 4;

		public GameObject LeaderSkill;
		public GameObject[] SubSkills;
		public Image[] CharacterImage;
		public GameObject SkillWindow;
		public WindowAnimation win;
		/// <summary>
		/// Runs on every open, so the window is re-initialised and hidden before each open
		/// animation.
		/// </summary>
		private void Init ()
		{
			win.Init ();
			win.gameObject.SetActive (false);
			// player is set only here, so CloseSkillWindow needs an earlier OpenSkillWindow call.
			player = GetComponent<AudioPlayer> ();
		}

		public void OpenWindow (int selected)
		{
			OpenSkillWindow (SceneDataManager.Instance.PartyData.PartyInfo [selected], SceneDataManager.Instance.CardData);
		}

		public void OpenSkillWindow (PartyInfo party, CardDataManager card)
		{
			Init ();
			player.clip = openSound;
			player.AudioPlay ();

			SetData (party, card);
			win.WindowOpenAnimation ();
		}

		public void CloseSkillWindow ()
		{
			player.clip = closeSound;
			player.AudioPlay ();
			win.WindowCloseAnimation ();
			// Clears the icons so the previous party's faces don't show on the next open while new
			// ones load.
			for (int i=0; i<CharacterImage.Length; i++) {
				CharacterImage [i].sprite = null;
			}
		}

		private void SetDataInSkill (GameObject skill, LeaderSkill skilldata)
		{
			// A null leader skill only switches the frame to its empty sprite, and the old name
			// and text stay as they were.
			if (skilldata == null) {
				skill.transform.parent.GetComponent<LeaderSkillFrameSpriteManager> ().ToNoneSprite ();
				return;
			} else {
				skill.transform.parent.GetComponent<LeaderSkillFrameSpriteManager> ().ToNormalSprite ();
			}
			// The icon arrives later from the coroutine, while the texts below are set at once.
			StartCoroutine (setSkillIconResource (skill, skilldata.icon));
			skill.transform.FindChild ("Name").GetComponent<Text> ().text = skilldata.Name;
			skill.transform.FindChild ("Explanation").gameObject.SetActive (true);
			skill.transform.FindChild ("Explanation").GetComponent<Text> ().text = skilldata.Desc;
			SetNumbers (skilldata.Level, skill.transform.FindChild ("LevelImage").gameObject);
		}

		private IEnumerator setSkillIconResource (GameObject skill, string iconName)
		{
			// The cache check looks for the bare name with no extension, while LoadCache is given
			// ".png".
			if (System.IO.File.Exists (DLManager.CachePath + iconName)) {
				skill.transform.FindChild ("Image").gameObject.SetActive (true);
				skill.transform.FindChild ("Image").GetComponent<Image> ().sprite = 
					DLManager.LoadCache (iconName, ".png");
				yield break;
			}

			string fullPath = DLManager.Instance.UrlBuilder (
				DLManager.FileServerPath + DLManager.FileTablePath (iconName));

			using (WWW www = new WWW (fullPath)) {
				yield return www;
				AssetBundle bundle = www.assetBundle;
				if (bundle != null) {
					skill.transform.FindChild ("Image").gameObject.SetActive (true);
					skill.transform.FindChild ("Image").GetComponent<Image> ().sprite = 
						bundle.LoadAsset<Sprite> (iconName + ".png");
					FileMoveWatcher.Add (FileMoveWatcher.FileType.SkillIcon, iconName);
					// Unload(false) frees the bundle but keeps the sprite that was already loaded
					// from it.
					bundle.Unload (false);
				} else {
					Debug.LogError ("SkillExplanationWindow: ");
					print ("Fail to Load: " + iconName);
				}
			}
		}

		private void SetDataInSkill (GameObject skill, SubSkill skilldata)
		{
			StartCoroutine (setSkillIconResource (skill, skilldata.icon));

			skill.transform.FindChild ("Name").GetComponent<Text> ().text = skilldata.Name;
			skill.transform.FindChild ("Explanation").GetComponent<Text> ().text = skilldata.Desc;

			SetNumbers (skilldata.Level, skill);
		}

		void SetNumbers (int i, GameObject skill)
		{		
			skill.transform.FindChild ("LevelImage").gameObject.SetActive (true);
			Transform obj = skill.transform.FindChild ("LevelImage");
			if (obj) {
				var text = obj.GetComponent<Text> ();
				if (text) {					
					text.text = i.ToString ();
				} else {
					UnityEngine.Debug.Log ("SkillExplanationWindow: Fail Loading LevelImage");
				}
			}
		}

		void SetData (PartyInfo party, CardDataManager card)
		{
			// The leader skill always comes from the card of party member 0.
			SetDataInSkill (LeaderSkill, card.GetCard (party.member [0].uuid).LeaderSkill);
			StartCoroutine (setData (party, card));
		}

		IEnumerator setData (PartyInfo party, CardDataManager card)
		{
			for (int i = 0; i < NumberOfMember; i++) {
				// Waiting on the icon coroutine makes members load in order, so member 2's
				// download starts only after member 1's ends.
				yield return (StartCoroutine (setCharaIcon (card.GetCard (party.member [i].uuid).SystemName, i)));
				SetDataInSkill (SubSkills [i], card.GetCard (party.member [i].uuid).SubSkill);
			}
		}
		/// <summary>
		/// Uses the same cache-or-download path as the skill icons, with "_icons" added to the file
		/// and asset names.
		/// </summary>
		IEnumerator setCharaIcon (string fileName, int i)
		{
			if (System.IO.File.Exists (DLManager.CachePath + fileName + "_icons")) {
				CharacterImage [i].sprite = DLManager.LoadCache (fileName + "_icons", ".png");
				yield break;
			}
			string fullPath = DLManager.Instance.UrlBuilder (
				DLManager.FileServerPath + DLManager.FileTablePath (fileName + "_icons"));

			using (WWW www = new WWW (fullPath)) {
				yield return www;
				AssetBundle bundle = www.assetBundle;
				if (bundle != null) {
					CharacterImage [i].sprite = bundle.LoadAsset<Sprite> (fileName + "_icons.png");
					FileMoveWatcher.Add (FileMoveWatcher.FileType.CardIcons, fileName + "_icons");
					bundle.Unload (false);
				} else {
					Debug.LogError ("SkillExplanationWindow: ");
					print ("Fail to Load: " + fileName);
				}
			}
		}

		#region 音

		[Header ("音")] public AudioClip openSound;
		public AudioClip closeSound;
		private AudioPlayer player;

		#endregion
	}
}
