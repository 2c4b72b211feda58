using System.Collections.Generic;
using UnityEngine;
using multi;

namespace GameScene.Manager
{
	/// <summary>
	/// The puzzle's common sound effects. Every effect is a one-shot on one SE source made by Init;
	/// a clip loads from Resources "sound/se/(GameSe name)" the first time it plays and is kept
	/// until SeUnload. Piece and gimmick sounds go through PieceManager.PlaySound instead.
	/// </summary>
	public class AudioManager
	{
		public enum GameSe
		{
			//ピース
			piece_select, slide, slideLow, pieceMatch, landing, landing2, landing3, shuffle, jump,
			//パワーピース
			yajirushiGet, yajirushiUse, yajirushiBomb, bombGet, bombUse1, rainbowGet, rainbowUse,
			//連鎖・スコア
			chain1, chain2, chain3, chain4, chain5, chain6, chain7, chainMax1, chainMax2, chainMax3,
			scoreGet3, scoreGet12, star1, star2, star3, highscore, gageUp, hit4, hit5,
			//ターゲット・ギミック
			targetCount, targetClear, donutGet, balloon_break, water_lock, boss_hit, boss_delete_sound,
			//スキル
			recovery, skillRecast, levelUp, event_skill_se1, event_skill_se2, card_drop_se1, card_drop_se2,
			//クリア・ゲームオーバー
			clear, clearBonus1, clearBonus2, clear_bonus3, lose, gameOver, gameContinue,
		}

		/// <summary>
		/// Exists before Init: result, map and debug screens call SeUnload outside the puzzle.
		/// </summary>
		public static AudioManager audioManager = new AudioManager();

		/// <summary>
		/// Stands in for a piece sound whose bundle failed to load.
		/// </summary>
		public static AudioClip defaultSound;

		private AudioSource source;
		private Dictionary<GameSe, AudioClip> clips = new Dictionary<GameSe, AudioClip>();

		/// <summary>
		/// Called at the start of each puzzle. The source lives in the puzzle scene, so a new one
		/// is made after a scene change destroyed the old one.
		/// </summary>
		public static void Init()
		{
			if (audioManager.source == null)
			{
				GameObject obj = new GameObject("PuzzleSE");
				audioManager.source = obj.AddComponent<AudioSource>();
				audioManager.source.playOnAwake = false;
				GameAudioManager.SetAudioSource(ref audioManager.source, GameAudioType.SE);
			}
			if (defaultSound == null)
			{
				defaultSound = Resources.Load<AudioClip>("sound/se/dummy");
			}
		}

		public static void PlaySoundEffect(GameSe se, float volume = 1f)
		{
			AudioClip clip;
			if (!audioManager.clips.TryGetValue(se, out clip))
			{
				clip = Resources.Load<AudioClip>("sound/se/" + se);
				audioManager.clips[se] = clip;
			}
			PlaySoundEffect(clip, volume);
		}

		public static void PlaySoundEffect(AudioClip clip, float volume = 1f)
		{
			// Before Init, or once the puzzle scene is gone, there is no source to play on.
			if (audioManager.source == null || clip == null)
			{
				return;
			}
			audioManager.source.volume = volume;
			audioManager.source.PlayOneShot(clip);
		}

		//シーンを出る時に読み込んだSEを解放
		public void SeUnload()
		{
			clips.Clear();
		}
	}
}
