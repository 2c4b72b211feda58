/*
 * Plays one-shot sound effects, either the assigned clip or a clip loaded from Resources by enum
 * name. The AudioSource is found or added on first use and routed to the SE audio setting.
 */
using multi;
using UnityEngine;


/// <summary> 効果音を鳴らす
/// clipはAudioPlay()で鳴らす音。SoundTypeの音はResourcesのAudio/se/から読む
/// </summary>
public class AudioPlayer : MonoBehaviour
{
	public enum SoundType
	{
		open,
		close,
		tap,
		slide,
		special,
		descide,
	}

	public AudioClip clip;

	private AudioSource source;

	/// <summary> clipを鳴らす
	/// 
	/// </summary>
	public void AudioPlay()
	{
		Play(clip);
	}

	/// <summary> 種類ごとの効果音を鳴らす
	/// 
	/// </summary>
	public void AudioPlay(SoundType type)
	{
		// The enum member name forms the path, so SoundType.tap loads Audio/se/tap. Renaming a
		// member changes which file loads.
		Play(Resources.Load<AudioClip>("Audio/se/" + type));
	}

	void Play(AudioClip playClip)
	{
		// AudioSourceが無ければ付けて、SEの音量(ミキサー)に繋ぐ
		if (source == null)
		{
			source = GetComponent<AudioSource>();
			if (source == null) source = gameObject.AddComponent<AudioSource>();
			GameAudioManager.SetAudioSource(ref source, GameAudioType.SE);
		}
		source.PlayOneShot(playClip);
	}
}
