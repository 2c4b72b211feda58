/*
 * Shows one card's detail screen. Init reads the card from TeamListAPIManager and fills the name,
 * copy count, card-art button, two skill panels, affiliation, level panel and an event bonus icon,
 * then loads the card's voice from a cached asset bundle. Awake binds the buttons for return,
 * voice playback, card enlargement, enlarged-card dismissal and a jump to the character's scenario
 * screen. Enlarging and dismissing share scallCard, cardBtn and the curtain, and onComplete
 * re-enables input once each tween ends. Fading out drops the voice and clears the skill panels
 * and audio clip.
 */
using api;
using torretroLib;
using multi;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace TeamSelect
{
	public class DetailScreen : TeamSelectScreenController
	{
		[SerializeField]
		private Text charaName;

		[SerializeField]
		private SkillDetail[] skillDetail;

		[SerializeField]
		private UIImage affilicationImg;

		[SerializeField]
		private LevelDetail levelDatail;

		[SerializeField]
		private GameObject curtain;

		[SerializeField]
		private Text overlapCount;

		private EasingUIBtn cardBtn;

		private EasingUIBtn scallCard;

		private PartyListAPI.CardList card;

		private TeamListAPIManager team;

		public bool isCardSelect;

		private AudioClip voice;

		protected override void Awake()
		{
			base.Awake();
			// easingObject must hold at least five EasingUIBtn entries in this slot order; a
			// shorter array or another type in any slot throws here.
			this.team = SingletonMonoBehaviour<TeamListAPIManager>.Instance;
			EasingUIBtn easingUIBtn = (EasingUIBtn)this.easingObject[0];
			easingUIBtn.Decision(new EasingUIBtn.OnClick(this.ReturnScreen));
			EasingUIBtn easingUIBtn2 = (EasingUIBtn)this.easingObject[1];
			easingUIBtn2.Decision(new EasingUIBtn.OnClick(this.PlayVoice));
			this.cardBtn = (EasingUIBtn)this.easingObject[2];
			this.cardBtn.Decision(new EasingUIBtn.OnClick(this.cardScall));
			this.scallCard = (EasingUIBtn)this.easingObject[3];
			this.scallCard.Decision(new EasingUIBtn.OnClick(this.fadeCard));
			EasingUIBtn easingUIBtn3 = (EasingUIBtn)this.easingObject[4];
			easingUIBtn3.Decision(new EasingUIBtn.OnClick(this.jumpScenarioSelectScene));
		}

		public override ScreenController Init(int id)
		{
			this.card = SingletonMonoBehaviour<TeamListAPIManager>.Instance.Card(id);
			this.charaName.text = this.card.name;
			// The count shown is one more than overlapCount, so an overlapCount of 0 displays "1".
			this.overlapCount.text = (this.card.overlapCount + 1).ToString();
			this.cardBtn.InitBtn(this.team.Card(this.card.id).systemName + "_card", FileMoveWatcher.FileType.none);
			this.skillDetail[0].Init(this.card.leaderSkill, true);
			this.skillDetail[1].Init(this.card.subSkill, true);
			this.getVoice(this.card.skill_wave_file);
			this.affilicationImg.Init(this.card.affiliation);
			this.levelDatail.Init(this.card);
			string eventSkillIconName = this.team.GetEventSkillIconName(this.card.id);
			// With no event name the icon slot is made transparent; otherwise the event name is
			// mapped to an icon sprite name and that image is loaded.
			if (string.IsNullOrEmpty(eventSkillIconName))
			{
				this.uiObject[0].Permeation(true);
			}
			else
			{
				this.uiObject[0].Permeation(false);
				Debug.Log("イベント特攻キャラクターです");
				Debug.Log(eventSkillIconName + " に対応するアイコンを持ってきます");
				this.uiObject[0].GetImage(this.GetEventSkillIcon(eventSkillIconName), FileMoveWatcher.FileType.none);
			}
			return this;
		}

		/// <summary>
		/// Maps an event bonus key to its icon sprite name. Any key not listed returns an empty
		/// string, which Init passes to GetImage as is.
		/// </summary>
		private string GetEventSkillIcon(string eventSkillName)
		{
			if (eventSkillName == "event23_bonus")
			{
				return "macaron_bonus";
			}
			if (eventSkillName == "event24_bonus")
			{
				return "cough_drop_bonus";
			}
			if (eventSkillName == "event27_bonus")
			{
				return "eraser_bonus";
			}
			if (eventSkillName == "event29_bonus")
			{
				return "medal_bonus";
			}
			if (eventSkillName == "event30_bonus")
			{
				return "clover_bonus";
			}
			if (eventSkillName == "event32_bonus")
			{
				return "recipe_bonus";
			}
			if (eventSkillName == "event34_bonus")
			{
				return "balloon_bonus";
			}
			return string.Empty;
		}

		private void jumpScenarioSelectScene()
		{
			base.PlayeSE(TeamSelectScreenController.SeType.WindowClose);
			// The static SubstoryDataSender fields and the PlayerPrefs entry are set before the
			// scene load, so the next scene can read which character was chosen.
			SubstoryDataSender.characterIsSpecified = true;
			SubstoryDataSender.characterId = this.card.characterId;
			SubstoryDataSender.scenarioType = SubstoryDataSender.ScenarioType.Kizuna;
			PlayerPrefs.SetInt("substoryCharacterID", this.card.characterId);
			// The dialogue scene is loaded only when isTutorial is 5 and isUtageLoadEnd is not 1.
			// For example, isTutorial 5 with isUtageLoadEnd 0 goes to UtageDialogue, and any other
			// isTutorial value goes straight to ScenarioSelect.
			if (SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isTutorial == 5)
			{
				if (SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isUtageLoadEnd == 1)
				{
					SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.ScenarioSelect);
				}
				else
				{
					SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.UtageDialogue);
				}
			}
			else
			{
				SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.ScenarioSelect);
			}
			UIImage.DeleteSprites();
		}

		private void PlayVoice()
		{
			this.audiosource.clip = this.voice;
			this.audiosource.Play();
		}

		private void ReturnScreen()
		{
			Debug.Log("Return Screen");
			base.PlayeSE(TeamSelectScreenController.SeType.WindowClose);
			SingletonMonoBehaviour<ScreenManager>.Instance.BackDetail();
		}

		private void cardScall()
		{
			base.PlayeSE(TeamSelectScreenController.SeType.Decision);
			// The small card stops taking raycasts, and the enlarged copy stays non-interactive
			// until onComplete(true). Taps during the 0.3 second grow to 1.5x scale therefore do
			// nothing.
			this.cardBtn.RaycastTarget(false);
			this.scallCard.InitBtn(this.team.Card(this.card.id).systemName + "_card", FileMoveWatcher.FileType.none).ButtonInteractable(false);
			this.curtain.SetActive(true);
			this.scallCard.Scale_AlphaTrans(new EasingUIImage.Complete(this.onComplete), true, new Vector3(1.5f, 1.5f), 0.3f);
		}

		private void fadeCard()
		{
			base.PlayeSE(TeamSelectScreenController.SeType.WindowClose);
			this.cardBtn.RaycastTarget(true);
			this.scallCard.ButtonInteractable(false);
			this.curtain.SetActive(false);
			this.scallCard.Scale_AlphaTrans(new EasingUIImage.Complete(this.onComplete), false, 0.3f);
		}

		/// <summary>
		/// isStart tells which tween finished. True enables the enlarged card so it can be
		/// dismissed; false deletes it and makes the small card clickable again.
		/// </summary>
		private void onComplete(bool isStart)
		{
			if (!isStart)
			{
				this.scallCard.Delete();
				this.cardBtn.ButtonInteractable(true);
			}
			else
			{
				this.scallCard.ButtonInteractable(true);
			}
		}

		protected override void onFadeOutComplete(bool display)
		{
			this.voice = null;
			base.onFadeOutComplete(display);
			this.Delete();
		}

		public override void Delete()
		{
			for (int i = 0; i < this.skillDetail.Length; i++)
			{
				this.skillDetail[i].Delete();
			}
			this.audiosource.clip = null;
		}

		private void getVoice(string voiceName)
		{
			// The bundle is read from the cache folder under voiceName, and the clip inside must
			// be named voiceName plus ".mp3". If the bundle fails to load, voice keeps its earlier
			// value.
			AssetBundle assetBundle = AssetBundle.LoadFromFile(Path.Combine(SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath, voiceName));
			if (assetBundle)
			{
				this.voice = assetBundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", voiceName));
				assetBundle.Unload(false);
			}
			else
			{
				Debug.LogError(base.name + " : Not Load");
			}
		}
	}
}
