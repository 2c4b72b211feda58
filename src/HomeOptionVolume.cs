/*
 * Edits BGM, SE and voice volumes with three sliders. OptWinVolumeOnDisplay loads the sliders from
 * player data and keeps a copy of the values. OnChange applies the slider values to the audio
 * manager and player data as they move. ConfirmAudio writes player data to PlayerPrefs, and
 * VolumeCanceled restores player data from the copy.
 */
using UnityEngine;
using multi;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// ホーム内オプション：音響係クラス
/// </summary>
public class HomeOptionVolume : MonoBehaviour
{
	public Slider BGMVol;
	public Slider SEVol;
	public Slider VoiceVol;

	private float BGMtmp;
	private float SEtmp;
	private float Voicetmp;
	bool isInit;

	void Start () {
		
	}

	public void OptWinVolumeOnDisplay()
	{
		// Any OnChange call during these assignments returns early; without the guard, setting the
		// BGM slider could copy the not-yet-loaded SE and voice slider values into player data.
		isInit = false;
		BGMVol.value = SceneDataManager.Instance.PlayerData.BGMVolume;
		SEVol.value = SceneDataManager.Instance.PlayerData.SEVolume;
		VoiceVol.value = SceneDataManager.Instance.PlayerData.VoiceVolume;

		BGMtmp = SceneDataManager.Instance.PlayerData.BGMVolume;
		SEtmp = SceneDataManager.Instance.PlayerData.SEVolume;
		Voicetmp = SceneDataManager.Instance.PlayerData.VoiceVolume;
		isInit = true;
	}

	public void OnChange()
	{
		if (!isInit) return;
		// All three volumes are applied on every change, whichever slider moved.
		GameAudioManager.Instance.SetBGMVol(BGMVol.value);
		setBGMVolume();
		GameAudioManager.Instance.SetSEVol(SEVol.value);
		setSEVolume();
		GameAudioManager.Instance.SetVoiceVol(VoiceVol.value);
		setVoVolume();
	}
	void setBGMVolume()
	{
		SceneDataManager.Instance.PlayerData.BGMVolume = BGMVol.value;		
	}
	void setSEVolume()
	{
		SceneDataManager.Instance.PlayerData.SEVolume = SEVol.value;
	}
	void setVoVolume()
	{
		SceneDataManager.Instance.PlayerData.VoiceVolume = VoiceVol.value;
	}

	/// <summary>
	/// 音量を確定する
	/// </summary>
	public void ConfirmAudio()
	{
		PlayerPrefs.SetFloat("bgm", SceneDataManager.Instance.PlayerData.BGMVolume);
		PlayerPrefs.SetFloat("se", SceneDataManager.Instance.PlayerData.SEVolume);
		PlayerPrefs.SetFloat("voice", SceneDataManager.Instance.PlayerData.VoiceVolume);

		PlayerPrefs.Save();
	}
	/// <summary>
	/// キャンセル処理
	/// </summary>
	public void VolumeCanceled()
	{
		// Restores player data to the values copied when the panel opened; nothing here calls the
		// audio manager.
		SceneDataManager.Instance.PlayerData.BGMVolume = BGMtmp;
		SceneDataManager.Instance.PlayerData.SEVolume = SEtmp;
		SceneDataManager.Instance.PlayerData.VoiceVolume = Voicetmp;
	}
}
