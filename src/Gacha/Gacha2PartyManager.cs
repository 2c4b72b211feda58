/*
 * Builds the gacha result screen. On start it fills the Party slot objects with the drawn cards.
 * It then matches each server level-up entry to a slot by uuid and records those whose bond story
 * unlocks in this draw. After the white overlay fades, it loads each drawn card's icon in order.
 * It then shows one bond-story window per unlock, waiting for each to close before the next. It
 * also holds the static BGM fade and the card lookup by id that other gacha screens and the party
 * slots use.
 */
using System.Collections;
using System.Collections.Generic;
using DataManager;
using multi;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Gacha
{
    public class Gacha2PartyManager : MonoBehaviour
    {
        ///どんなキャラがガチャで当たってるか
        public GameObject[] Party;
        /// <summary>
        /// Parent that each used party slot is moved under.
        /// </summary>
        public GameObject list;
        /// <summary>
        /// Starts as the prefab and is replaced in Start by its instance.
        /// </summary>
        public GameObject whiteout;
        public GameObject scrollview;
        public GameObject tutorial;
        public GameObject KizunaWindow;
        public Gacha2KizunaStoryOpenWin kizunaStoryWin;
        /// <summary>
        /// ダウンロード確認ウィンドウ
        /// </summary>
        public utage.StoryDownloadWin storyDownloadWin;

        /// <summary>
        /// キズナ取ったキャラが何人かいるか
        /// </summary>
        private List<GameObject> kizunaParty = new List<GameObject>();

        /// <summary>
        /// キズナ条件満たしたシナリオ
        /// </summary>
        private List<string> kizunaScenarioName = new List<string>();

        /// <summary>
        /// 各キャラのアイコン画像取得
        /// </summary>
        private Sprite[] partyIcon = new Sprite[10];

        private IEnumerator Start()
        {
            kizunaParty.Clear();
            kizunaScenarioName.Clear();

            //ホワイトアウトを使いたい
            whiteout = (GameObject)Instantiate(whiteout, this.transform.position, Quaternion.identity);
            // The overlay's Appear runs while the slots are filled; its Disappar starts at the end
            // of Start.
            StartCoroutine(whiteout.GetComponentInChildren<Gacha2WhiteOut>().Appear(0));

            Debug.Log("Gacha2Manager.resultNum = " + Gacha2Manager.resultNum);

            // Results and level-up data come from static fields on Gacha2Manager, so that state
            // must be set before this scene starts.
            Result[] result = Gacha2Manager.result;
            bool newFlag = false;
            JSONNode levelUp = Gacha2Manager.levelUp;
            Debug.Log(levelUp.ToString());

            // With no results the screen is skipped and Gacha3 loads straight away.
            if (result == null)
            {
                Gacha2BGMManager.Instance.dontDestroyEnabled = false;
                SceneManager.LoadScene("Gacha3");
                yield break;
            }

            ///カード情報取得
            for (int i = 0; i < Gacha2Manager.resultNum; i++)
            {
                // Only the first resultNum slots are used, so Party needs at least that many
                // entries.
                Card card = GetCardFromId(result[i].ID);

                Party[i].GetComponent<Gacha2Party>().card = card;
                // num records the slot index, later used to pick this card's icon from partyIcon.
                Party[i].GetComponent<Gacha2Party>().num = i;

                Party[i].transform.SetParent(list.transform);
                Party[i].transform.localScale = new Vector3(1f, 1f, 1f);
                Party[i].GetComponent<Gacha2Party>().ID = card.Id;
				Party[i].GetComponent<Image>().sprite = Gacha2LoadManager.GetPartySprite(card.Id);
				Party[i].GetComponent<Gacha2Party>().nameTag.sprite = Gacha2LoadManager.GetPartyNameSprite(card.Id);

                // IsOverlap 1 shows the bond badge on the slot; any other value shows the new
                // badge.
                newFlag = result[i].IsOverlap == 1;

                Party[i].GetComponent<Gacha2Party>().SetKizunaNew(newFlag);
            }//結果が同じやつは、Levelupから対応させる。

            // ストーリー開放中
            for (int i = 0; i < levelUp.Count; i++)
            {
                JSONNode lvup = levelUp[i];

                // Level-up entries name cards by uuid, not by card id, so the slot is found
                // through the card each slot holds.
                GameObject target = UuidToPartyObject(lvup["uuid"].AsInt);
                if (!KizunaIsReleased(lvup, target))
                    continue;

                // 条件を満たしたシナリオがある
                string scenarioName = KizunaStoryName(lvup, target);

                // リストに追加しておく
                kizunaParty.Add(target);
                // The two lists stay index-aligned: entry k pairs a slot with its unlocked
                // scenario title.
                kizunaScenarioName.Add(scenarioName);
            }
            // The fade-out is not awaited; the windows start 0.1 seconds later while the overlay
            // may still be fading.
            StartCoroutine(whiteout.GetComponentInChildren<Gacha2WhiteOut>().Disappar(0.4f));
            yield return new WaitForSeconds(0.1f);
            StartCoroutine(kizunaWindowProcess());

        }


        /// <summary>
        ///キャラがビビなかったら、解放できないようにしてる
        /// </summary>
        /// <param name="lvup"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool KizunaIsReleased(JSONNode lvup, GameObject obj)
        {
            // A missing slot counts as not unlocked.
            if (obj == null)
                return false;

            if (KizunaStoryName(lvup, obj) != null)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the scenario whose level threshold this draw crosses: the level before the draw
        /// is below it and the card's current level is at or above it. Before 4, threshold 5 and
        /// level 6 give that title. The card scenario is checked first, so when both thresholds are
        /// crossed only its title comes back; null means none.
        /// </summary>
        private string KizunaStoryName(JSONNode lvup, GameObject obj)//キズナストーリー表示して見るための条件
        {
            var p = obj.GetComponent<Gacha2Party>();
            int before = lvup["level_before_levelup"].AsInt;
            int after = p.card.Level;

            if (before < p.card.CardScenarioLevel && after >= p.card.CardScenarioLevel)
                return p.card.CardScenariolTitle;
            if (before < p.card.VoiceScenarioLevel && after >= p.card.VoiceScenarioLevel)
                return p.card.VoiceScenarioTitle;
            return null;
        }

        /// <summary>
        /// UUIDからGameObjectを返すように
        /// </summary>
        /// <param name="uuid"></param>
        /// <returns></returns>
        private GameObject UuidToPartyObject(int uuid)
        {
            // Linear scan of the used slots; the first slot whose card has the uuid wins, and null
            // comes back when none matches.
            for (int i = 0; i < Gacha2Manager.resultNum; i++)
            {
                if (Party[i].GetComponent<Gacha2Party>() == null)
                {
                    Debug.LogError("component not found");
                }

                if (Party[i].GetComponent<Gacha2Party>().card.Uuid == uuid)
                {
                    return Party[i];
                }
                
            }
            Debug.LogError("Such a UUID Not found!");
            return null;
        }//GetPartyObjectFromUUIDのend

        /// <summary>
        /// キズナゲットしたキャラがいたらシナリオ出してくてれやろうて
        /// </summary>
        /// <returns></returns>
        private IEnumerator kizunaWindowProcess()
        {
            // Icons load one after another, each finishing before the next starts, so partyIcon is
            // filled before any window reads it.
            for (int i = 0; i < Gacha2Manager.resultNum; i++)
            {
                yield return StartCoroutine(setcardIconl(Party[i].GetComponent<Gacha2Party>().card.SystemName + "_icons", i));
            }
            if (kizunaParty.Count > 0)//既に達成してる。
            {
                for (int i = 0; i < kizunaParty.Count; i++)
                {
                    // A 0.55 second pause comes before each window.
                    yield return new WaitForSeconds(0.55f);
                    yield return StartCoroutine(showKizunaStoryWin(i));
                }
                kizunaStoryWin.SetWindow_InActive();
            }
        }//kizunaWindowProcessのend

        /// <summary>
        /// キャラカード出ているシンキングタイムみたいなイメージ
        /// </summary>
        /// <param name="idx"></param>
        /// <returns></returns>
        private IEnumerator showKizunaStoryWin(int idx)
        {

            // The icon is chosen by the slot's num, because kizunaParty follows the level-up order
            // rather than slot order.
            kizunaStoryWin.SetKizunaWin(partyIcon[kizunaParty[idx].GetComponent<Gacha2Party>().num], kizunaScenarioName[idx], kizunaParty[idx].GetComponent<Gacha2Party>().card.CharacterID);
            kizunaStoryWin.SetWindow_Active();
            Debug.Log("showKizunaStoryWin: " + idx);
            // Polls once per frame until the window reports it is closed.
            while (true)
            {
                if (kizunaStoryWin.isOpened == false)
                {
                    break;
                }
                yield return null;
            }
        }

        private IEnumerator setcardIconl(string fileName, int i)
        {
            if (DLManager.CacheFileCheck(fileName))
            {
                // Loads the icon from cache when present; otherwise it waits for the download and
                // stores its last yielded value, or null if that is not a Sprite.
                partyIcon[i] = DLManager.LoadCache(fileName, ".png");
            }
            else
            {
                var co = DLManager.Instance.WWWSpriteDL(fileName, FileMoveWatcher.FileType.none, ".png");
                yield return StartCoroutine(co);
                partyIcon[i] = co.Current as Sprite;
            }
        }

		public void GoDownload()
		{
			StartCoroutine(_GoDownload());
		}

		private IEnumerator _GoDownload()
		{
            // The BGM fade finishes before the cache is released and the dialogue scene loads.
            yield return StartCoroutine(fadeoutBGMAndDestroy());
            Gacha2Manager.CacheMemRelease();
            SceneLoadManager.Instance.LoadNextScene(SceneState.UtageDialogue);
		}

        /// <summary>
        /// ダイアログで使われる予定
        /// BGMをフェードする動作を開始し、シーン遷移前にDestroyされるようにするもの。
        /// </summary>
        public void startFadeoutBGMAndDestroy()
        {
            StartCoroutine(fadeoutBGMAndDestroy());
        }

        /// <summary>
        /// BGMをフェードし、シーン遷移前にDestroyされるようにする処理
        /// </summary>
        /// <returns>The out BGM and destroy.</returns>
        public static IEnumerator fadeoutBGMAndDestroy()
        {
            // Lowers the volume from 1 to 0.2 over 0.5 seconds; t = 0.25 gives 0.6.
            float t = 0;
            while (t < 0.5f)
            {
                t += Time.deltaTime;
                if (Gacha2BGMManager.Instance == null || Gacha2BGMManager.Instance.gameObject.GetComponent<AudioSource>() == null)
                {
                    // This branch skips the frame wait, so without a BGM source the loop ends
                    // within the same frame.
                    continue;
                }
                Gacha2BGMManager.Instance.gameObject.GetComponent<AudioSource>().volume = Mathf.Lerp(1, 0.2f, t / 0.5f);
                yield return null;
            }
            if (Gacha2BGMManager.Instance != null)
            {
                Gacha2BGMManager.Instance.dontDestroyEnabled = false;
            }

        }

		/// <summary>
		/// Linear search of Gacha2Manager.cardList for the first card with this id; when none
		/// matches it logs an error and returns the list's first card instead.
		/// </summary>
		public static Card GetCardFromId(int id)
		{
            Card[] cardList = Gacha2Manager.cardList;
            foreach (Card card in cardList)
            {
                if (card.Id == id)
                {
                    return card;
                }
            }
			Debug.LogError("Card not found");
			return cardList[0];
		}
    }//Gacha2PartyManagerのend
}
