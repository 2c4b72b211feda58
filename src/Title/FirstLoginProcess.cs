/*
 * Runs first-time registration. Process starts LoginSetting, which shows the name, birthday and
 * confirmation windows in turn. After each window it waits for a flag (_name, _birth, then
 * _confirm) that the public handlers SetName, SetBirth and ConfirmOK set. It then builds a device
 * ID with GetDID, posts the entered data to "loginAPI" and copies names and birthday into
 * PlayerData without waiting for the reply. onFinish stores the returned uid, the names and the
 * device ID, requests the party list and tells TitleManager first login is done; ConfirmReset
 * restarts from the name window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using SimpleJSON;
using multi;

namespace Title
{
    public class FirstLoginProcess : MonoBehaviour
    {
        public GameObject Curtain; // 通信中の操作を受け付けないためのカーテン

        [Header("名前関連")]
        public GameObject NameSetWin;
        public Text inputLastName; // 入力された名前
        public Text inputFirstName; // 入力された名前
        public Text inputNickName; // 入力された名前
        public GameObject NG_words;

        [Header("誕生日関連")]
        public GameObject BirthSetWin;
        public Text inputBirthMonth; // 入力された誕生日
        public Text inputBirthDay; // 入力された誕生日

        [Header("確認画面")]
        public GameObject ConfirmWin;
        public Text ConfirmName;
        public Text ConfirmNick;
        public Text ConfirmBirth;

        /// <summary>
        /// Created just before the login post and saved through SaveDID only when onFinish gets a
        /// reply that passes the error check.
        /// </summary>
        private string UserDID; // 端末で作成するID

        /// <summary>
        /// Handle of the running LoginSetting coroutine, kept so ConfirmReset can stop it before
        /// starting a new one.
        /// </summary>
        private Coroutine LoginProcess;

        /// <summary>
        /// Display strings for the confirmation window; SetBirthTmp is also stored as
        /// PlayerData.BirthDay.
        /// </summary>
        private string SetNameTmp;
        private string SetNickTmp;
        private string SetBirthTmp;

        /// <summary>
        /// Values sent to loginAPI; they change only when SetName or SetBirth accepts the input.
        /// </summary>
        private int sendMonth;
        private int sendDay;
        private string setFirst;
        private string setLast;
        private string setNick;

        //各画面用フラグ
        private bool _name;
        /// <summary>
        /// These flags are set only by the handlers and cleared only by ConfirmReset; LoginSetting
        /// waits on each in turn.
        /// </summary>
        private bool _birth;
        private bool _confirm;

        //API エラーチェック用
        private string _form;

        /// <summary>
        /// The 36 characters, digits then lowercase letters, that GetrandomID draws from.
        /// </summary>
        private static readonly string passwordChars = "0123456789abcdefghijklmnopqrstuvwxyz";

        /// <summary>
        /// One generator shared by every instance, used only through SecureRange.
        /// </summary>
        private static readonly System.Security.Cryptography.RNGCryptoServiceProvider secureRandom = new System.Security.Cryptography.RNGCryptoServiceProvider();

        private void Start()
        {
            // Everything starts hidden; LoginSetting shows the curtain and windows when Process
            // runs.
            Curtain.SetActive(false);
            NameSetWin.SetActive(false);
            BirthSetWin.SetActive(false);
            ConfirmWin.SetActive(false);
            NG_words.SetActive(false);
        }

        /// <summary>
        /// 実行
        /// </summary>
        public void Process()
        {
            LoginProcess = StartCoroutine(LoginSetting());
        }

        /// <summary>
        /// 流れ:名前入力(入力→確認)→誕生日入力(入力→確認)→全体の確認
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoginSetting()
        {
            //ここからカーテンを表示
            Curtain.SetActive(true);

            // 名前の設定画面を表示
            var nameWin = NameSetWin.GetComponent<WindowAnimation>();
            // Without a WindowAnimation on the object the window is not animated, but the flag
            // wait below still happens.
            if (nameWin)
            {
                nameWin.Init();
                nameWin.WindowOpenAnimation();
            }

            // 名前の設定が終わるまで待機
            while (true)
            {
                // Polled once per frame until SetName accepts the input.
                if (_name) break;
                yield return null;
            }

            if (nameWin)
            {
                nameWin.WindowCloseAnimation();
            }

            // 誕生日設定画面を表示
            var birthWin = BirthSetWin.GetComponent<WindowAnimation>();
            if (birthWin)
            {
                birthWin.Init();
                birthWin.WindowOpenAnimation();
            }
            // 誕生日設定が終わるまで待機
            while (true)
            {
                if (_birth) break;
                yield return null;
            }

            if (birthWin)
            {
                birthWin.WindowCloseAnimation();
            }

            //全体の確認
            var confWin = ConfirmWin.GetComponent<WindowAnimation>();
            if (confWin)
            {
                confWin.Init();
                confWin.WindowOpenAnimation();
            }
            // 最終確認が終わるまで待機
            while (true)
            {
                if (_confirm) break;
                yield return null;
            }

            if (confWin)
            {
                confWin.WindowCloseAnimation();
            }


            // プレイヤー情報をサーバーに送る
            JsonData jsonParams = new JsonData();
            // Read when the post is built, so these hold the last values accepted by SetName and
            // SetBirth.
            jsonParams["firstName"] = setFirst;
            jsonParams["lastName"] = setLast;
            jsonParams["playerName"] = setNick;
            jsonParams["birthMonth"] = sendMonth;
            jsonParams["birthDay"] = sendDay;

            WWWForm form = new WWWForm();

            //UserDIDを作成し保存
            UserDID = GetDID();
            form.AddField("did", UserDID);
            form.AddField("params", jsonParams.ToJson());

            // The post is started without being awaited, so the lines below run before the server
            // replies and onFinish is called.
            StartCoroutine(NetworkManager.Post(onFinish, form, "loginAPI", 0));

            // The encoded form body is kept so onFinish can pass it to APIErrorCheck.
            _form = System.Text.Encoding.UTF8.GetString(form.data);

            //ここからカーテンを閉じる
            Curtain.SetActive(false);

            //ボタンを無効にする
            Camera.main.GetComponent<TitleManager>().TapToStartButton.interactable = false;
            // PlayerData gets the names and the birthday display text built by SetBirth here,
            // before the login reply arrives.
            SceneDataManager.Instance.PlayerData.FirstName = setFirst;
            SceneDataManager.Instance.PlayerData.LastName = setLast;
            SceneDataManager.Instance.PlayerData.NickName = setNick;
            Debug.Log("<color=\"red\">PlayerDataSaved: " + setFirst + " " + setLast + "</color>");
            Debug.Log("<color=\"red\">Firstname: " + SceneDataManager.Instance.PlayerData.FirstName + "  " + "LastName: " + SceneDataManager.Instance.PlayerData.LastName + "</color>");
            SceneDataManager.Instance.PlayerData.BirthDay = SetBirthTmp;
        }

        #region APIエラー確認処理
        private void onFinish(JSONNode data)
        {
            //エラーチェック
            if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Title, _form, string.Empty))
            {
                // On an error the uid, names and device ID are not saved and no party list is
                // requested.
                return;
            }

            //セットしたナマエを保存
            SceneDataManager.Instance.PlayerData.Uid = (string)data["uid"];
            SceneDataManager.Instance.SaveUID((string)data["uid"]);
            SceneDataManager.Instance.SaveName(setFirst, setLast, setNick);

            //DIDを保存
            SceneDataManager.Instance.SaveDID(UserDID);

            //パーティー確認
            WWWForm form = new WWWForm();
            List<string> list = new List<string>();

            // The party request sends the new uid with an empty JSON array as params; its reply
            // goes to TitleManager.partyLoadFinish.
            form.AddField("uid", (string)data["uid"]);
            form.AddField("params", JsonMapper.ToJson(list));
            StartCoroutine(NetworkManager.Post(Camera.main.GetComponent<TitleManager>().partyLoadFinish, form, "partyListAPI", 0));

            // Called right after the party request is started, not after its reply.
            Camera.main.GetComponent<TitleManager>().finishFirstLoginSet();
        }
        #endregion

        #region 名前設定機能
        /// <summary>
        /// 名前入力を反映
        /// </summary>
        public void SetName()
        {
            //空欄なら戻る
            if (inputFirstName.text == string.Empty || inputLastName.text == string.Empty || inputNickName.text == string.Empty)
            {
                // Any empty field returns without setting _name and hides an earlier NG-word
                // notice.
                NG_words.SetActive(false);
                return;
            }

            // Only the nickname is checked against the NG list; first and last names are not.
            if (Check_NG_Words())
            {
                NG_words.SetActive(true);
                return;
            }
            NG_words.SetActive(false);

            // 反映.フラグをtrueにする
            setFirst = inputFirstName.text;
            setLast = inputLastName.text;
            setNick = inputNickName.text;
            // Shown as last name, a space, then first name.
            SetNameTmp = inputLastName.text + " " + inputFirstName.text; // 確認用に表示するテキスト
            SetNickTmp = inputNickName.text;
            ConfirmName.text = SetNameTmp;
            ConfirmNick.text = SetNickTmp;

            _name = true;
        }
        #endregion

        #region 誕生日設定機能
        /// <summary>
        /// 誕生日の設定
        /// </summary>
        public void SetBirth()
        {
            // While either field still shows its placeholder 月 or 日 nothing is set; any other
            // non-numeric text makes int.Parse throw.
            if (inputBirthMonth.text == "月" || inputBirthDay.text == "日")
            {
                return;
            }
            sendMonth = int.Parse(inputBirthMonth.text);
            sendDay = int.Parse(inputBirthDay.text);
            // The display text puts 月 after the month and 日 after the day, while the parsed ints
            // go to the server.
            SetBirthTmp = inputBirthMonth.text + "月" + inputBirthDay.text + "日"; // 確認用に表示するテキスト
            ConfirmBirth.text = SetBirthTmp;

            _birth = true;
        }
        #endregion

        #region 最終確認機能
        /// <summary>
        /// 全体の最終確認OK
        /// </summary>
        public void ConfirmOK()
        {
            _confirm = true;
        }

        /// <summary>
        /// 全体の最終確認NG(リセット)
        /// </summary>
        public void ConfirmReset()
        {
            // Closed here because the stopped LoginSetting never reaches its own close call for
            // this window.
            var window = ConfirmWin.GetComponent<WindowAnimation>();
            if (window)
            {
                window.WindowCloseAnimation();
            }

            // All three flags must be cleared before the restart, or the new LoginSetting would
            // pass straight through every wait.
            StopCoroutine(LoginProcess);
            _name = false;
            _birth = false;
            _confirm = false;
            LoginProcess = StartCoroutine(LoginSetting());
        }
        #endregion

        #region NGワードチェック
        private bool Check_NG_Words()
        {
            // The list is loaded from Resources on each call and read one line at a time.
            var textAsset = (TextAsset)Resources.Load("NGwords_list/ngword_name") as TextAsset;
            StringReader reader = new StringReader(textAsset.text);

            while (reader.Peek() > -1)
            {
                var line = reader.ReadLine();
                line = line.Replace(",", string.Empty);
                var lowerName = inputNickName.text.ToLower();
                // Each line, with commas removed, is matched as a substring of the lowercased
                // nickname; a line that is empty after removing commas matches every nickname.
                if (lowerName.Contains(line))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion


        #region デバイスID作成(半永久的なID)
        public string GetDID()
        {
            string ID = string.Empty;
            string years;
            string months;
            string day;
            string hour;
            string minute;
            string second;
            string millisecond;
            int r1;
            int r2;

            System.DateTime now = System.DateTime.Now;

            years = now.Year.ToString();
            months = now.Month.ToString();
            day = now.Day.ToString();
            hour = now.Hour.ToString();
            minute = now.Minute.ToString();
            second = now.Second.ToString();
            millisecond = DateTime.Now.Millisecond.ToString();

            // The fields are joined without zero padding and in this mixed order, so the prefix
            // length varies with the current local time.
            ID = minute + second + years + day + hour + millisecond + months;

            // SecureRange excludes max, so each value lies from 1000000 to 9999998 and always has
            // 7 digits.
            r1 = SecureRange(1000000, 9999999);
            r2 = SecureRange(1000000, 9999999);

            // Each 7-digit number becomes 14 characters, adding 28 characters after the time
            // prefix.
            ID += this.GetrandomID(r1.ToString());
            ID += this.GetrandomID(r2.ToString());

            Debug.Log("YourDID is created");

            return ID;
        }

        //文字列取得
        private string GetrandomID(string ID)
        {
            string str = string.Empty;
            var numCount = ID.Length;
            for (var i = 0; i < numCount; i++)
            {
                // SecureRange excludes the max of 35, so the index runs from 0 to 34 of the 36
                // characters.
                var n = SecureRange(0, passwordChars.Length - 1);

                // Each digit is preceded by one random character, so "1234567" becomes
                // ?1?2?3?4?5?6?7 with each ? drawn from passwordChars.
                str = str + passwordChars[n].ToString() + ID[i];
            }
            return str;
        }

        //min以上max未満の乱数を取得
        private static int SecureRange(int min, int max)
        {
            // An empty or reversed range returns min without drawing.
            if (max <= min) return min;
            byte[] buffer = new byte[4];
            secureRandom.GetBytes(buffer);
            uint value = BitConverter.ToUInt32(buffer, 0);
            // Four random bytes form an unsigned 32-bit value reduced modulo the range width; for
            // (0, 35) the result lies from 0 to 34.
            return min + (int)(value % (uint)(max - min));
        }
        #endregion
    }
}
