/*
 * Converts saved 0–1 volumes to decibels and writes them to three exposed AudioMixer parameters,
 * and routes AudioSources to the matching mixer groups. InitAudioMixer reads all three volumes
 * from the player data.
 */
using System;
using torretroLib;
using UnityEngine;

namespace multi
{
	public enum GameAudioType
	{
		BGM,
		SE,
		Voice
	}

	/// <summary>
	/// 音量の管理。保存された0～1の音量をデシベルにしてAudioMixer(SceneDataManager.AudioMaster)に設定する。
	/// </summary>
	public class GameAudioManager : SingletonMonoBehaviour<GameAudioManager>
	{
		// AudioMixerで公開しているパラメータ名
		private const string BGM_PARAM = "BGM";
		private const string SE_PARAM = "SE";
		private const string VOICE_PARAM = "Voice";

		/// <summary>
		/// シーン読み込みごとに、保存されている音量をミキサーに反映する
		/// </summary>
		public void InitAudioMixer()
		{
			PlayerDataManager player = SceneDataManager.Instance.PlayerData;
			this.SetBGMVol(player.BGMVolume);
			this.SetSEVol(player.SEVolume);
			this.SetVoiceVol(player.VoiceVolume);
		}

		public void SetBGMVol(float vol)
		{
			// SetFloat returns false and changes nothing when the mixer exposes no parameter with
			// this name.
			SceneDataManager.Instance.AudioMaster.SetFloat(BGM_PARAM, ToDecibel(vol));
		}

		public void SetSEVol(float vol)
		{
			SceneDataManager.Instance.AudioMaster.SetFloat(SE_PARAM, ToDecibel(vol));
		}

		public void SetVoiceVol(float vol)
		{
			SceneDataManager.Instance.AudioMaster.SetFloat(VOICE_PARAM, ToDecibel(vol));
		}

		/// <summary>
		/// AudioSourceの出力を種類ごとのミキサーグループに繋ぐ
		/// </summary>
		public static void SetAudioSource(ref AudioSource source, GameAudioType type)
		{
			SceneDataManager data = SceneDataManager.Instance;
			switch (type)
			{
				case GameAudioType.BGM:
					source.outputAudioMixerGroup = data.BGMMix;
					break;
				case GameAudioType.SE:
					source.outputAudioMixerGroup = data.SEMix;
					break;
				case GameAudioType.Voice:
					source.outputAudioMixerGroup = data.VoiceMix;
					break;
			}
		}

		/// <summary>
		/// 0～1の音量をデシベルにする(1で0dB、0.5で約-6dB、0で-80dB)
		/// </summary>
		private static float ToDecibel(float vol)
		{
			if (vol <= 0f)
			{
				return -80f;
			}
			// For example, 0.1 gives 20 × -1 = -20 dB; values above 1 are clamped to 0 dB, and
			// 0.00001 (-100 dB) floors at -80.
			return Mathf.Clamp(20f * (float)Math.Log10(vol), -80f, 0f);
		}
	}
}
