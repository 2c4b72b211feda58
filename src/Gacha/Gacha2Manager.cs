/*
 * Runs the gacha reveal scene. Start parses the server response into static result, card and
 * level-up data, applies balances on a repeated pull and loads every needed bundle. It then plays
 * one reveal per drawn card, fades to white and loads GachaResult. The static fields outlive this
 * scene for the result screen, and the Gacha2LoadManager tables serve as an asset cache filled
 * here and emptied by CacheMemRelease.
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
    /// <summary>
    /// ガチャ演出シーン(Gacha3)の進行役。メインカメラに付ける
    /// Gacha2DataManager.responseから結果を取り出し、画像と音声を読み込んでから1枚ずつ演出し、GachaResultへ移る
    /// </summary>
    public class Gacha2Manager : MonoBehaviour
    {
        /// <summary>
        /// 引いたカード（結果画面Gacha2PartyManagerも読む）
        /// </summary>
        public static Result[] result;
        /// <summary>
        /// After SetResult, this equals result.Length.
        /// </summary>
        public static int resultNum;
        /// <summary>
        /// 既に持っていたカードのレベルアップ [{uuid, level_before_levelup}]
        /// </summary>
        public static JSONNode levelUp;
        /// <summary>
        /// ガチャ後の所持カード
        /// </summary>
        public static Card[] cardList;
        /// <summary>
        /// 演出中のカードのSystemName（カットイン・名前画像のキー）
        /// </summary>
        public static string currentCharacterName;
        /// <summary>
        /// 気球画像のファイル名。GetKikyuuがこの6つから選ぶ
        /// </summary>
        public static string[] kikyuID = { "gacha_kikyu_1", "gacha_kikyu_2", "gacha_kikyu_3", "gacha_kikyu_4", "gacha_kikyu_5", "gacha_kikyu_6" };

        /// <summary>
        /// Gacha2SlideInがStartで読む
        /// </summary>
        public float SlideInSpeed = 0.15f;
        /// <summary>
        /// Gacha2ShadowSlideInがStartで読む
        /// </summary>
        public float ShadowSlideSpeed = 0.1f;
        /// <summary>
        /// 1枚を見せる秒数（タップで次へ）
        /// </summary>
        public float showTime = 3f;

        public Image kikyu;
        public Image tama;
        public Image flash;
        public Image line;
        public AudioSource voice;
        public AudioSource se;
        public Gacha2WhiteMask whiteMask;
        /// <summary>
        /// 最終演出(LastScene～)を置く親
        /// </summary>
        public Transform stage;

        private IEnumerator Start()
        {
            // SetResult must run before LoadAll, because loading walks result to choose file
            // names.
            SetResult(Gacha2DataManager.response);
            // もう一回(Gacha2PartyButton)はサーバーの残高をここで反映する（GachaSelectWindow.OnFinishと同じ）
            if (Gacha2DataManager.repeated)
            {
                PlayerDataManager player = SceneDataManager.Instance.PlayerData;
                player.CurEventPoint = Gacha2DataManager.response["player"]["eventPoint"].AsInt;
                player.CurCrystal = Gacha2DataManager.response["player"]["crystal"].AsInt;
                player.CurEvi = Gacha2DataManager.response["player"]["evi"].AsInt;
            }
            // Every asset loads before the BGM and the first reveal, so Draw only reads from
            // filled tables.
            yield return StartCoroutine(LoadAll());
            Gacha2BGMManager.Instance.BGMPlay();
            kikyu.sprite = Gacha2LoadManager.GetKikyuu();
            // Reveals are strictly sequential: each Draw coroutine finishes before the next card
            // starts.
            for (int i = 0; i < resultNum; i++)
            {
                yield return StartCoroutine(Draw(result[i]));
            }
            yield return StartCoroutine(whiteMask.whiteIn());
            SceneManager.LoadScene("GachaResult");
        }

        /// <summary>
        /// gachaStartAPIの結果 {result[], levelUp[], cardList[]} を取り出す
        /// </summary>
        public static void SetResult(JSONNode data)
        {
            JSONNode cards = data["cardList"];
            // Both arrays are rebuilt on each call, so a repeated pull replaces the previous
            // results instead of appending to them.
            cardList = new Card[cards.Count];
            for (int i = 0; i < cards.Count; i++)
            {
                cardList[i] = new Card(cards[i]);
            }
            resultNum = data["result"].Count;
            result = new Result[resultNum];
            for (int i = 0; i < resultNum; i++)
            {
                result[i] = new Result(data["result"][i]);
                // Links each drawn card to its entry in cardList by Id. FindIndex gives -1 when
                // there is no match, and with duplicates every result points at the first match.
                result[i].indexOfCardList = System.Array.FindIndex(cardList, c => c.Id == result[i].ID);
            }
            levelUp = data["levelUp"];
        }

        /// <summary>
        /// 1枚分の演出：玉と光、最終演出、セリフとボイス
        /// </summary>
        private IEnumerator Draw(Result r)
        {
            currentCharacterName = Gacha2PartyManager.GetCardFromId(r.ID).SystemName;
            Gacha2Dictionaries.RareLevel level = (Gacha2Dictionaries.RareLevel)r.Rarity;
            Debug.Log("Gacha2Manager: " + currentCharacterName + " " + level + (r.IsOverlap == 1 ? " (overlap)" : " (new)"));
            tama.sprite = Gacha2LoadManager.GetGachaTama(TamaName(r.Rarity));
            flash.sprite = Resources.Load<Sprite>(Gacha2Dictionaries.Particlepath(level));
            se.PlayOneShot(Gacha2LoadManager.GetSystemSE("gacha_flash"));
            // The half-second pause lets the orb and flash show before the final effect.
            yield return new WaitForSeconds(0.5f);

            // URは最終演出なし
            GameObject last = null;
            GameObject prefab = Gacha2LoadManager.GetPrefab(Gacha2Dictionaries.Lastscenepath(level));
            // A null prefab skips the final effect entirely. The rarity level chooses which path
            // is looked up.
            if (prefab != null)
            {
                last = Instantiate(prefab, stage);
                // Waits one frame after instantiating before Set, giving the new object's own
                // startup callbacks a chance to run.
                yield return null;
                Gacha2LastScene lastScene = last.GetComponent<Gacha2LastScene>();
                lastScene.Set();
                yield return StartCoroutine(lastScene.makeLastScene());
            }
            line.sprite = Gacha2LoadManager.GetCharacterLine(r.LinesFile);
            voice.clip = Gacha2LoadManager.GetCharacterVoice(r.WaveFile);
            voice.Play();
            // Holds the card until showTime passes or a click or touch lands. With showTime 3 at
            // 60 fps that is about 180 frames.
            for (float t = 0f; t < showTime && !Input.GetMouseButtonDown(0); t += Time.deltaTime)
            {
                yield return null;
            }
            if (last != null)
            {
                Destroy(last);
            }
            // Clearing the line sprite keeps this card's text from showing during the next card's
            // orb phase.
            line.sprite = null;
        }

        private static string TamaName(int rarity)
        {
            // Rarity 3 gives gacha_tama_3. The same name keys both LoadAll and Draw, so the two
            // must stay in step.
            return "gacha_tama_" + rarity;
        }

        /// <summary>
        /// 演出と結果画面で使う画像・ボイスのバンドルを読み込む
        /// </summary>
        private IEnumerator LoadAll()
        {
            // All six balloon images are loaded, because the choice among them is made only after
            // loading.
            for (int i = 0; i < kikyuID.Length; i++)
            {
                yield return StartCoroutine(LoadBundle(Gacha2LoadManager.KikyuImg, kikyuID[i], ".png"));
            }
            // Cards with the same rarity or character repeat file names. LoadBundle returns at
            // once for known keys, so each file is fetched once.
            for (int i = 0; i < resultNum; i++)
            {
                string name = Gacha2PartyManager.GetCardFromId(result[i].ID).SystemName;
                yield return StartCoroutine(LoadBundle(Gacha2LoadManager.GachaTamaImg, TamaName(result[i].Rarity), ".png"));
                yield return StartCoroutine(LoadBundle(Gacha2LoadManager.CardCutin, name + "_cutin", ".png"));
                yield return StartCoroutine(LoadBundle(Gacha2LoadManager.CutinName, name + "_name", ".png"));
                yield return StartCoroutine(LoadBundle(Gacha2LoadManager.CardIconl, name + "_iconl", ".png"));
                yield return StartCoroutine(LoadBundle(Gacha2LoadManager.CardIconlName, name + "_iconl_name", ".png"));
                yield return StartCoroutine(LoadBundle(Gacha2LoadManager.CharaLine, result[i].LinesFile + "_lines", ".png"));
                yield return StartCoroutine(LoadBundle(Gacha2LoadManager.WaveFile, result[i].WaveFile, ".mp3"));
            }
        }

        private IEnumerator LoadBundle<T>(Dictionary<string, T> table, string file, string extension) where T : Object
        {
            // A key stored with a null value also returns here, so a failed file is not retried
            // until CacheMemRelease clears the table.
            if (table.ContainsKey(file))
            {
                yield break;
            }
            // キャッシュになければファイルサーバーから読み、キャッシュに残す（DLManager.WWWSpriteDLと同じ）
            bool cached = DLManager.CacheFileCheck(file);
            string url = cached ? "file://" + SceneDataManager.Instance.GameData.CachePath + file
                : DLManager.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(file));
            using (WWW www = new WWW(url))
            {
                yield return www;
                // A request error is handled like a bundle that can't be read: both end up as a
                // null entry.
                AssetBundle bundle = string.IsNullOrEmpty(www.error) ? www.assetBundle : null;
                if (bundle != null)
                {
                    // The asset inside the bundle is named after the key plus the extension, so
                    // key gacha_tama_3 reads gacha_tama_3.png.
                    table[file] = bundle.LoadAsset<T>(file + extension);
                    if (!cached)
                    {
                        DLManager.CacheSave(file, www.bytes);
                    }
                    // Unload(false) frees the bundle but keeps the extracted asset alive in the
                    // table.
                    bundle.Unload(false);
                }
                else
                {
                    // 読めなかったものも記録し、同じファイルを何度も読みに行かない
                    table[file] = null;
                    Debug.LogWarning("Gacha2Manager: Fail to Load: " + file);
                }
            }
        }

        /// <summary>
        /// 読み込んだ画像・ボイスを手放す（ガチャから離れるとき）
        /// </summary>
        public static void CacheMemRelease()
        {
            Gacha2LoadManager.CardIconl.Clear();
            Gacha2LoadManager.CardIconlName.Clear();
            Gacha2LoadManager.CardCutin.Clear();
            Gacha2LoadManager.CutinName.Clear();
            Gacha2LoadManager.CharaLine.Clear();
            Gacha2LoadManager.KikyuImg.Clear();
            Gacha2LoadManager.GachaTamaImg.Clear();
            Gacha2LoadManager.WaveFile.Clear();
            // Clearing the tables drops the last references, so UnloadUnusedAssets can free the
            // sprites and clips.
            Resources.UnloadUnusedAssets();
        }
    }
}
