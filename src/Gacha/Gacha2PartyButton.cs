/*
 * Handles the buttons on the gacha result screen. Back returns home after the BGM fade. The single
 * and ten-draw buttons store the draw count and open the confirm dialog with the player's balance
 * for the current gacha type. OK posts the draw request. On a good reply the response is stored in
 * Gacha2DataManager and the Gacha3 scene loads; on an error the dialog closes and the button
 * unlocks. isTap is the only instance state and stops a second request while one is in flight.
 */
using System.Collections;
using torretroLib;
using LitJson;
using multi;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Gacha
{
    /// <summary>
    /// ガチャ結果画面のボタンタップ時の処理を行う
    /// </summary>
    public class Gacha2PartyButton : MonoBehaviour
    {
        /// <summary>
        /// ガチャ確認画面
        /// </summary>
        [SerializeField]
        private GachaConfirm gachaConfirm;

        /// <summary>
        /// ボタンを連打しないようにするためのバグブロックに使用
        /// </summary>
        private bool isTap;

        /// <summary>
        /// The cache is released at once, before the fade has even started.
        /// </summary>
        public void back()
        {
            Gacha2Manager.CacheMemRelease();
            StartCoroutine(backing());
        }

        /// <summary>
        /// The scene load waits for the whole BGM fade.
        /// </summary>
        private IEnumerator backing()
        {
            yield return StartCoroutine(Gacha2PartyManager.fadeoutBGMAndDestroy());
            SceneLoadManager.Instance.LoadNextScene(SceneState.Home);
        }

        /// <summary>
        /// 1連ボタンタップ時の処理
        /// </summary>
        public void single()
        {
            Gacha2DataManager.frequency = 1;
            Gacha2DataManager.repeated = true;

            // Balance shown in the dialog: crystals for type 2, the other currency for type 1, and
            // 0 for any other type.
            int ichi = 0;
            if (Gacha2DataManager.gachaType == 2)
            {
                ichi = SceneDataManager.Instance.PlayerData.CurCrystal;
            }
            else if (Gacha2DataManager.gachaType == 1)
            {
                ichi = SceneDataManager.Instance.PlayerData.CurEvi;
            }
            // price_1 pairs with frequency 1 here; the ten-draw path passes price_10.
            gachaConfirm.OnDisplay(Gacha2DataManager.gachaType, Gacha2DataManager.frequency, ichi, Gacha2DataManager.price_1);
        }

        /// <summary>
        /// 10連ボタンタップ時の処理
        /// </summary>
        public void juren()
        {
            Gacha2DataManager.frequency = 10;
            Gacha2DataManager.repeated = true;

            // Same balance choice as the single draw.
            int ichi = 0;
            if (Gacha2DataManager.gachaType == 2)
            {
                ichi = SceneDataManager.Instance.PlayerData.CurCrystal;
            }
            else if (Gacha2DataManager.gachaType == 1)
            {
                ichi = SceneDataManager.Instance.PlayerData.CurEvi;
            }
            gachaConfirm.OnDisplay(Gacha2DataManager.gachaType, Gacha2DataManager.frequency, ichi, Gacha2DataManager.price_10);
        }

        /// <summary>
        /// ガチャ画面のOKボタンが押されたとき
        /// </summary>
        public void OnTapOK()
        {
            // Ignores every tap after the first until OnFinish clears the flag on an error.
            if (isTap)
            {
                return;
            }
            isTap = true;

            // GachaAPIのPOST用
            WWWForm form = new WWWForm();

            // gachaStartAPIのparams用のデータ
            JsonData LoginDataParams = new JsonData();
            // The draw parameters come from values that single or juren stored, so one of them
            // must run before this.
            LoginDataParams["gachaId"] = Gacha2DataManager.Id;
            LoginDataParams["type"] = Gacha2DataManager.gachaType; // ガチャのタイプ1：エビ 2：クリスタル
            LoginDataParams["frequency"] = Gacha2DataManager.frequency;

            // Sent as two form fields: the player's uid and the parameters as one JSON string.
            form.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
            form.AddField("params", LoginDataParams.ToJson());

            // OnFinish receives the parsed reply.
            StartCoroutine(NetworkManager.Post(OnFinish, form, "gachaStartAPI", 0));
        }//OnTap()end

        /// <summary>
        /// ガチャ結果を用いて、ガチャ3シーンを読み出し
        /// </summary>
        /// <param name="data">Data.</param>
        private void OnFinish(JSONNode data)
        {
            //通信エラーが起こったらボタンを押せなくする処理を追加
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Gacha))
            {
                // On a failed check the dialog closes and isTap is cleared so the player can try
                // again.
                gachaConfirm.Close();
                isTap = false;
            }
            else
            {
                // On success isTap stays set, so no second request can start before the scene
                // changes.
                Gacha2DataManager.response = data;
                SceneManager.LoadScene("Gacha3");
            }
        }
    }
}
