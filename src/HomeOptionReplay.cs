/*
 * Shows and toggles the puzzle replay option; isReplay, 0 or 1, indexes both the button sprites
 * and the on/off objects. SwitchReplayFlag flips the value and writes it to PlayerPrefs at once,
 * while ChangeReplayFlag copies it into player data.
 */
using UnityEngine;
using UnityEngine.UI;
using torretroLib;
using multi;

/// <summary>
/// オプションのリプレイ
/// </summary>
public class HomeOptionReplay : MonoBehaviour
{
	public Sprite[] ReplayImg;
	public GameObject[] OnOff;

	int isReplay = 1;	//0 or 1

	private void Start()
	{
		int rp = SceneDataManager.Instance.PlayerData.isPuzzleReplay;
		isReplay = rp;

		setReplayImg();
	}
	/// <summary>
	/// 表示の切り替え
	/// </summary>
	void setReplayImg()
	{
		// Any value other than 0 or 1 is reset to 1, in both the field and player data, before it
		// is used as an index.
		if (isReplay != 0 && isReplay != 1)
		{
			UnityEngine.Debug.Log("Something is wrong with OptReplay");
			SceneDataManager.Instance.PlayerData.isPuzzleReplay = 1;
			isReplay = 1;
		}


		GetComponent<Image>().sprite = ReplayImg[isReplay];
		OnOff[isReplay].SetActive(true);
		// Exactly one OnOff object stays active: for isReplay 1, OnOff[1] is on and OnOff[0] off.
		OnOff[isReplay == 0 ? 1 : 0].SetActive(false);
	}
	/// <summary>
	/// フラッグ切り替え
	/// </summary>
	public void SwitchReplayFlag()
	{
		isReplay = (isReplay == 0) ? 1 : 0;
		PlayerPrefs.SetInt("ispuzzlereplay", isReplay);
		setReplayImg();
	}
	/// <summary>
	/// フラッグを確定
	/// </summary>
	public void ChangeReplayFlag()
	{
		SceneDataManager.Instance.PlayerData.isPuzzleReplay = isReplay;
	}
}
