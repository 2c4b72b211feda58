/*
 * Shows an event ranking in a scroll list. RankingWindow_Active posts a ranking request for one
 * event, and eventRankingLoadFinish checks the response, builds a RankingInfo, opens the window
 * and starts setRankingElementObj with the top-10 entries. The two tab buttons call
 * SetRankNumObjFromButton to rebuild the list from either the top-10 or the player's own entries.
 * Each rebuild removes the old rows and clones the hidden RankBoxObj template once per entry,
 * loading each icon from a cached asset bundle. The public isTap flag is set while a request or
 * rebuild runs and blocks new opens, closing and tab switches until it is cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using multi;
using SimpleJSON;
using torretroLib;

/// <summary>
/// ランキングウィンドウを制御するクラスです。
/// </summary>
public class RankingWindow : MonoBehaviour
{
    /// <summary>
    /// ウィンドウを出現させるクラスです。
    /// </summary>
    public WindowAnimation win;
    /// <summary>
    /// ScrollViewの中身(Content)のTransformです。
    /// </summary>
    public Transform RankParentTrans;
    /// <summary>
    /// ランキングひとつ分のオブジェクトです。
    /// </summary>
    public GameObject RankBoxObj;
    /// <summary>
    /// トップ10ボタンのImageです。
    /// </summary>
    public Image Top10Button;
    /// <summary>
    /// 自分の順位ボタンのImageです。
    /// </summary>
    public Image MyRankButton;
    /// <summary>
    /// トップ10ボタンのSpriteです。
    /// </summary>
    public Sprite[] Top10Img;
    /// <summary>
    /// 自分の順位ボタンのSpriteです。
    /// </summary>
    public Sprite[] MyRankImg;
    /// <summary>
    /// ランキングひとつ分の枠のSpriteです。
    /// </summary>
    public Sprite[] RankBoxImg;
    /// <summary>
    /// 自分の順位であるRankBoxのアウトラインの色です。
    /// </summary>
    public Color myColor;
    /// <summary>
    /// 閉じるボタンのスクリプトです。
    /// </summary>
    public ButtonAnimation CloseButton;
    /// <summary>
    /// ランキングの情報を格納するクラスです。
    /// </summary>
    private RankingInfo m_rank;
    /// <summary>
    /// ボタンを押した後の処理を行うかどうかを示すフラグです。
    /// </summary>
    public bool isTap;
    /// <summary>
    /// ボタンのスプライトを変更するフラグです。
    /// </summary>
    private bool top2MyRank = true;

    /// <summary>
    /// ウィンドウを初期化します。
    /// </summary>
    private void Init()
    {
        top2MyRank = true;
        RankBoxObj.SetActive(false);
    }

    /// <summary>
    /// ウィンドウを表示します。
    /// </summary>
    /// <param name="eventId">イベントID。</param>
    public void RankingWindow_Active(int eventId)
    {
        Init();
        if (isTap)
        {
            // A second open is ignored while a request or a rebuild from an earlier open is still
            // running.
            return;
        }
        // Cleared again when the API check fails or when setRankingElementObj finishes building
        // rows.
        isTap = true;
        StartCoroutine(
            NetworkManager.Post(
                eventRankingLoadFinish,
                MapUtil.RankingAPIForm(eventId),
                "eventRankingAPI",
                0));
    }

    /// <summary>
    /// APIの処理が終わった後の処理を行います。
    /// </summary>
    /// <param name="data">APIからのレスポンス。</param>
    private void eventRankingLoadFinish(JSONNode data)
    {
        // When the error check fails, the window is not opened and isTap is released so the player
        // can try again.
        if (!SingletonMonoBehaviour<SceneDataManager>.Instance.checkError.APIErrorCheck(data, SceneState.Map, string.Empty, "eventRanking"))
        {
            isTap = false;
            return;
        }

        m_rank = new RankingInfo();
        m_rank.Init(data);
        if (m_rank.MyRank.Length == 0)
        {
            // With no own-rank entries there is nothing to switch to, so the own-rank tab is
            // hidden.
            MyRankButton.gameObject.SetActive(false);
        }
        Debug.Log(m_rank.RankTop10.Length);
        // The close button stays disabled until setRankingElementObj has built every row and
        // released it.
        this.CloseButton.enabled = false;
        win.Init();
        win.WindowOpenAnimation();
        if (m_rank == null)
        {
            return;
        }
        this.StartCoroutine(this.setRankingElementObj(this.m_rank.RankTop10, true));
    }

    /// <summary>
    /// ウィンドウを非表示にします。
    /// </summary>
    public void RankingWindow_InActive()
    {
        if (isTap)
        {
            return;
        }
        // Dropping the ranking data makes SetRankNumObjFromButton ignore presses until the next
        // successful load.
        m_rank = null;
        win.WindowCloseAnimation();
    }

    /// <summary>
    /// ランキングの順位オブジェクトを使用するランキング一覧に切り替える処理を行います。
    /// </summary>
    /// <param name="flag">自分の順位かどうか。</param>
    public void SetRankNumObjFromButton(bool flag)
    {
        if (m_rank == null)
        {
            return;
        }
        if (isTap)
        {
            return;
        }
        isTap = true;
        // true rebuilds from the top-10 entries and false from the player's own entries; the same
        // flag picks the tab sprites in setRankingElementObj.
        if (flag)
        {
            StartCoroutine(setRankingElementObj(m_rank.RankTop10, flag));
        }
        else
        {
            StartCoroutine(setRankingElementObj(m_rank.MyRank, flag));
        }
    }
    /// <summary>
    /// ScroViewに自分の順位を表示する処理を行います。
    /// </summary>
    /// <param name="rank">自分のランキング。</param>
    /// <param name="buttonflag">自分の順位かどうか。</param>
    /// <returns></returns>
    public IEnumerator setRankingElementObj(RankingInfo.Ranks[] rank, bool buttonflag)
    {
        // Old rows are removed before the null check, so a null array leaves the list empty.
        deleteAllRankObj();
        if (rank == null)
        {
            // On this exit isTap and the close button keep the values they had when the coroutine
            // started.
            yield break;
        }
        // With buttonflag true the own-rank tab gets MyRankImg[0] and the top-10 tab Top10Img[1];
        // false gives MyRankImg[1] and Top10Img[0].
        MyRankButton.sprite = this.MyRankImg[buttonflag ? 0 : 1];
        Top10Button.sprite = this.Top10Img[!buttonflag ? 0 : 1];
        int index = 0;
        int length = rank.Length;
        while(index < length)
        {
            GameObject obj = Instantiate(RankBoxObj);
            obj.transform.SetParent(RankParentTrans, false);
            Image img = obj.transform.FindChild("Icon").GetComponent<Image>();
            // Each row waits for its icon before its text is set and before the next row is
            // cloned, so rows appear one at a time.
            yield return StartCoroutine(LoadIconSprite(rank[index].SystemName + "_icons", img));
            obj.transform.FindChild("NameText").GetComponent<Text>().text = rank[index].PlayerName;
            obj.transform.FindChild("EventPointCount").GetComponent<Text>().text = rank[index].Eventpoint;
            Image rankImg = obj.GetComponent<Image>();
            // Ranks 1 to 3 take RankBoxImg[0] to [2] and hide the number, so Rank 2 gets
            // RankBoxImg[1]. Other ranks show the number; the player's own row (isMy 1) also gets
            // RankBoxImg[3] and the myColor outline, so Rank 57 with isMy 1 shows "57" on that
            // frame, while other rows keep the template's sprite.
            if (rank[index].Rank >= 1 && rank[index].Rank <= 3)
            {
                rankImg.sprite = this.RankBoxImg[rank[index].Rank - 1];
                obj.transform.FindChild("RankingNumText").gameObject.SetActive(false);
            }
            else
            {
                if (rank[index].isMy == 1)
                {
                    obj.transform.FindChild("RankingNumText").GetComponent<Outline>().effectColor = this.myColor;
                    rankImg.sprite = this.RankBoxImg[3];
                }
                obj.transform.FindChild("RankingNumText").GetComponent<Text>().text = rank[index].Rank.ToString();
            }
            obj.SetActive(true);
            index++;
        }
        // After this short pause the close button and isTap are released, which allows closing and
        // tab switching again.
        yield return new WaitForSeconds(0.05f);
        this.CloseButton.enabled = true;
        isTap = false;
    }

    /// <summary>
    /// ScrollView内に表示してあるオブジェクトを削除する処理を行います。
    /// </summary>
    private void deleteAllRankObj()
    {
        foreach (Transform tr in RankParentTrans)
        {
            // Instantiate names clones with a "(Clone)" suffix, so a child named exactly like the
            // template is kept and the clones are destroyed; Destroy takes effect at the end of
            // the frame.
            if (tr.name != this.RankBoxObj.name)
            {
                Destroy(tr.gameObject);
            }
        }
    }

    /// <summary>
    /// アイコンのスプライトを読み込む処理を行います。
    /// </summary>
    /// <param name="fileName">ファイル名。</param>
    /// <param name="img">スプライトを変更するImage。</param>
    /// <returns></returns>
    private IEnumerator LoadIconSprite(string fileName, Image img)
    {
        // The bundle is read from CachePath plus the bundle name; a SystemName of "x" opens bundle
        // "x_icons" and loads sprite "x_icons.png" from it.
        using (WWW www = new WWW("file://" + SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath + fileName))
        {
            yield return www;
            AssetBundle bundle = www.assetBundle;
            if (bundle != null)
            {
                img.sprite = bundle.LoadAsset<Sprite>(string.Format("{0}.png", fileName));
                // Unload(false) releases the bundle but keeps the sprite already loaded from it
                // usable.
                bundle.Unload(false);
            }
            else
            {
                Debug.LogError("RankingWindow: fail to load: " + fileName);
                // A placeholder from Resources keeps the row's icon filled when the bundle cannot
                // be read.
                img.sprite = Resources.Load<Sprite>("Sprite/icons_loading");
            }
        }
    }
}
