/*
 * Holds, for each of three parties, the card sprites marked as using gimmicks, and shows those of
 * the currently selected party in a warning window before a puzzle starts. Other code fills
 * cardLists through AddWarningCardSprite. IsNoWarning tells StageWindow whether the window is
 * needed, SetWindow_Active clones CardObj once per sprite into the scroll panel, and
 * SetWindow_InActive closes the window and destroys the clones. OK goes on to the puzzle scene and
 * Cancel only closes the window.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using multi;
using torretroLib;

/// <summary>
/// ギミック使用検知用のデータです。
/// </summary>
public class SkillWarningWin : MonoBehaviour
{
    /// <summary>
    /// ウィンドウのアニメーションクラスです。
    /// </summary>
    public WindowAnimation warningWin;
    /// <summary>
    /// ギミックカードの表示するScroll内のパネルです。
    /// </summary>
    public Transform WarningCardsParent;
    /// <summary>
    /// ギミックカードの一つを表示するオブジェクトです。
    /// </summary>
    public GameObject CardObj;
    /// <summary>
    /// 各パーティでのギミック使用カードのリストです。
    /// </summary>
    [System.NonSerialized]
    public WarningCardList cardLists = new WarningCardList();
    /// <summary>
    /// 各パーティ内でギミックを使用しそうなカードのリストです。
    /// </summary>
    public class WarningCardList
    {
        /// <summary>
        /// パーティ1のギミックカードのリスト。
        /// </summary>
        public List<Sprite> party1;
        /// <summary>
        /// パーティ2のギミックカードのリスト。
        /// </summary>
        public List<Sprite> party2;
        /// <summary>
        /// パーティ3のギミックカードのリスト。
        /// </summary>
        public List<Sprite> party3;

        /// <summary>
        /// ギミックカードのリストの初期化を行います。
        /// </summary>
        public WarningCardList()
        {
            // The lists exist from construction, so GetWarningNum returns 0 for each party before
            // anything is added.
            party1 = new List<Sprite>();
            party2 = new List<Sprite>();
            party3 = new List<Sprite>();
        }
        /// <summary>
        /// ギミックカードのリストの初期化を行います。
        /// </summary>
        public void InitList ()
        {
            // New lists are assigned rather than cleared, so a list reference taken earlier from
            // party1, party2 or party3 keeps its contents.
            party1 = new List<Sprite>();
            party2 = new List<Sprite>();
            party3 = new List<Sprite>();
        }
        /// <summary>
        /// 指定したパーティのギミックカードのSpriteを取得します。
        /// </summary>
        /// <param name="partyID">パーティのインデックス。</param>
        /// <param name="idx">カードのインデックス。</param>
        /// <returns>ギミックカードのSprite。</returns>
        public Sprite GetWarningCardSprite(int partyID, int idx)
        {
            // Party IDs 0, 1 and 2 map to party1, party2 and party3; any other ID returns null,
            // and an idx outside the chosen list throws ArgumentOutOfRangeException.
            switch (partyID)
            {
                case 0:
                    return this.party1[idx];
                case 1:
                    return this.party2[idx];
                case 2:
                    return this.party3[idx];
            }
            return null;
        }
        /// <summary>
        /// 指定したパーティのギミックカードの数を取得します。
        /// </summary>
        /// <param name="partyID">パーティのインデックス。</param>
        /// <returns>指定したパーティのギミックカードの数。</returns>
        public int GetWarningNum(int partyID)
        {
            // Any ID outside 0 to 2 counts as zero cards, so IsNoWarning reports no warning for
            // it.
            switch (partyID)
            {
                case 0:
                    return this.party1.Count;
                case 1:
                    return this.party2.Count;
                case 2:
                    return this.party3.Count;
            }
            return 0;
        }

        /// <summary>
        /// 指定したパーティにギミックカードを追加します。
        /// </summary>
        /// <param name="partyID">パーティのインデックス。</param>
        /// <param name="img">ギミックカードのSprite。</param>
        public void AddWarningCardSprite (int partyID, Sprite img)
        {
            // IDs outside 0 to 2 drop the sprite; duplicates are kept, so a sprite added twice is
            // shown twice.
            switch (partyID)
            {
                case 0:
                    party1.Add(img);
                    break;

                case 1:
                    party2.Add(img);
                    break;

                case 2:
                    party3.Add(img);
                    break ;
            }
        }

        /// <summary>
        /// パーティ内のギミックカードのリストを削除します。
        /// </summary>
        /// <param name="partyID"></param>
        public void ClearPartyList (int partyID)
        {
            // Clear empties the existing list in place, unlike InitList, which swaps in new lists.
            switch (partyID)
            {
                case 0:
                    party1.Clear();
                    break;

                case 1:
                    party2.Clear();
                    break;

                case 2:
                    party3.Clear();
                    break;
            }
        }
    }

    /// <summary>
    /// 起動時に呼ばれます。
    /// </summary>
    private void Awake()
    {
    }

    /// <summary>
    /// ギミックを使うカードの一覧窓を表示する処理を行います。
    /// </summary>
    public void SetWindow_Active()
    {
        // Cards are built before the GameObject is switched on and before the open animation
        // starts.
        warningWin.Init();
        setWarningCards();
        this.gameObject.SetActive(true);
        warningWin.WindowOpenAnimation();
    }

    /// <summary>
    /// ギミックを使うカードの一覧窓を非表示にする処理を行います。
    /// </summary>
    public void SetWindow_InActive()
    {
        warningWin.WindowCloseAnimation();
        // The clones are destroyed while the close animation starts; Destroy removes them at the
        // end of the frame.
        deleteCards();
    }

    /// <summary>
    /// リーダースキル注意窓の"OK"用の関数です。
    /// </summary>
    public void OKButton()
    {
        // This goes straight to the puzzle scene without closing the warning window first.
        MapSceneManager.manager.GoPuzzleSceneButton();
    }

    /// <summary>
    /// リーダースキル注意窓の"Cancel"用の関数です。
    /// </summary>
    public void Cancel()
    {
        this.SetWindow_InActive();
    }

    /// <summary>
    /// パーティ内の、ギミックを使用するカードの数が0かどうかを返します。
    /// </summary>
    /// <returns>カードの数が0ならtrue、一枚以上あればfalse。</returns>
    public bool IsNoWarning()
    {
        MapSceneManager manager = MapSceneManager.manager;
        // SelectedParty is used directly as the 0 to 2 party index into cardLists.
        int partyID = SingletonMonoBehaviour<SceneDataManager>.Instance.PartyData.SelectedParty;
        Debug.Log(partyID + " " + cardLists.GetWarningNum(partyID));
        // With SelectedParty 1 and two sprites in party2 this returns false, so StageWindow opens
        // this window instead of starting the puzzle.
        if (cardLists.GetWarningNum(partyID) == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// ギミック使用のカード一覧窓に、ギミック使用カードを表示させます。
    /// </summary>
    private void setWarningCards()
    {
        int partyID = SingletonMonoBehaviour<SceneDataManager>.Instance.PartyData.SelectedParty;
        int warningNum = cardLists.GetWarningNum(partyID);
        // Clones are added under WarningCardsParent; calling this twice without deleteCards in
        // between shows a second set.
        for (int i = 0; i < warningNum; i++)
        {
            GameObject obj = Instantiate(CardObj);
            obj.transform.SetParent(WarningCardsParent, false);
            obj.GetComponent<Image>().sprite = cardLists.GetWarningCardSprite (partyID, i);
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// ギミック使用のカード一覧窓に表示されているカードを削除します。
    /// </summary>
    private void deleteCards()
    {
        foreach (Transform tr in WarningCardsParent)
        {
            // Clones carry a "(Clone)" suffix, so only a child named exactly like the CardObj
            // template survives.
            if (tr.name != this.CardObj.name)
            {
                Destroy(tr.gameObject);
            }
        }
    }
}
