/*
 * Shows the player's heart, evi and crystal counts in three Text fields, capping what is
 * displayed. Start reads the counts from SceneDataManager once and fills every field. Update then
 * calls setNumber each frame, and setNumber rewrites a field only when its flag is set and the
 * count differs from the last value shown. Hearts above 99 show "99" with the heart_plus image
 * enabled. Evi and crystals above 99999 show "99999".
 */
using torretroLib;
using multi;
using UnityEngine;
using UnityEngine.UI;

public class Numbers : MonoBehaviour {
	public GameObject[] numbers;
	public Sprite[] sprites;

	/// <summary>
	/// Each flag lets setNumber refresh that counter. When several flags are true, heart is checked
	/// first, then evi, then crystal.
	/// </summary>
	public bool heart = false;
	public bool evi = false;
	public bool crystal = false;

	[SerializeField]
	private Text heart_num_text;
	[SerializeField]
	private Text crystal_num_text;
	[SerializeField]
	private Text evi_num_text;
	[SerializeField]
	private Image heart_plus;

	/// <summary>
	/// Static and assigned in Start, so setNumber needs Start to have run before it reads from this
	/// field.
	/// </summary>
	public static PlayerDataManager playerData;

	/// <summary>
	/// Each field starts at 0, so the first setNumber call after Start rewrites any counter that is
	/// not 0.
	/// </summary>
	private int pre_heart_num;
	private int pre_evi_num;
	private int pre_crystal_num;

	void Start () {
		playerData = SceneDataManager.Instance.PlayerData;
		heart_num_text.text = playerData.CurHeart.ToString ();
		evi_num_text.text = playerData.CurEvi.ToString ();
		crystal_num_text.text = playerData.CurCrystal.ToString ();
		// Example: a CurHeart of 120 shows "99" with heart_plus enabled, and a CurHeart of 42
		// shows "42" with it hidden.
		if (SceneDataManager.Instance.PlayerData.CurHeart > 99) {
			heart_plus.enabled = true;
			heart_num_text.text = "99";
		} else {
			heart_plus.enabled = false;
			heart_num_text.text = playerData.CurHeart.ToString ();
		}
		if (SceneDataManager.Instance.PlayerData.CurEvi > 99999) {
			evi_num_text.text = "99999";
		} else {
			evi_num_text.text = playerData.CurEvi.ToString ();
		}
		if (SceneDataManager.Instance.PlayerData.CurCrystal > 99999) {
			crystal_num_text.text = "99999";
		} else {
			crystal_num_text.text = playerData.CurCrystal.ToString ();
		}
		setNumber ();
	}

	void Update () {
		setNumber ();
	}

	/// <summary>
	/// The branches are chained with else-if, so at most one counter is rewritten per call. If the
	/// heart and evi counts change in the same frame, evi is updated on the next frame.
	/// </summary>
	public void setNumber(){
		if (heart == true && SceneDataManager.Instance.PlayerData.CurHeart != pre_heart_num) {
			if (playerData.CurHeart > 99) {
				heart_plus.enabled = true;
				heart_num_text.text = "99";
			} else {
				heart_plus.enabled = false;
				heart_num_text.text = playerData.CurHeart.ToString ();
			}
			pre_heart_num = playerData.CurHeart;
		} else if (evi == true && SceneDataManager.Instance.PlayerData.CurEvi != pre_evi_num) {
			if (playerData.CurEvi > 99999) {
				evi_num_text.text = "99999";
			} else {
				evi_num_text.text = playerData.CurEvi.ToString ();
			}
			pre_evi_num = playerData.CurEvi;
		} else if (crystal == true && SceneDataManager.Instance.PlayerData.CurCrystal != pre_crystal_num) {
			if (playerData.CurCrystal > 99999) {
				crystal_num_text.text = "99999";
			} else {
				crystal_num_text.text = playerData.CurCrystal.ToString ();
			}
			pre_crystal_num = playerData.CurCrystal;
		}
	}
}
