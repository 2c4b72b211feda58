/*
 * Builds and maintains the scrolling list of the player's cards on the team-select member screen.
 * The list is filtered by affiliation or favourites and ordered by a sort key saved in
 * PlayerPrefs. Init reads the card list from TeamListAPIManager, counts cards per affiliation and
 * creates one card object per shown card. Later affiliation changes reuse, reactivate or delete
 * those objects, so only the first cardActiveCount entries of the card list are live, and
 * callQuickSort reassigns card IDs to them in sorted order. A favourites mode lets taps toggle
 * favourite marks, sent with api.FavoriteAPI when the mode is left, while a per-frame coroutine
 * swaps thumbnails as cards enter or leave the view range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using torretroLib;
using multi;

namespace TeamSelect
{
    public class MemberScreen : TeamSelectScreenController
    {
        /// <summary>
        /// Display toggles passed to ChangeDisp; only skillDisp has a branch there, so
        /// favouriteDisp does nothing.
        /// </summary>
        public enum ChangeBtnType
        {
            skillDisp,
            favouriteDisp
        }
        /// <summary>
        /// Pairs a card ID with its sort key so multiKeySort can order cards without touching the
        /// card objects.
        /// </summary>
        private struct cardTmp
        {
            public int id;
            public long tmp;
            public cardTmp(int id, long tmp)
            {
                this.id = id;
                this.tmp = tmp;
            }
        }

        /// <summary>
        /// Holds a card count for one affiliation slot in affiliationStruct.
        /// </summary>
        private struct Affiliation
        {
            public int total;
        }

        //ソートフラグ
        //ソートボタン用フラグ
        public enum SortButtonObjType
        {
            card,
            chara,
            kizuna_descending_order,
            kizuna_ascending_order,
            rarity_descending_order,
            rarity_ascending_order,
            get_old,
            get_new
        }

        /// <summary>
        /// Starts at 1 so the first seven values equal the affiliation numbers stored on each card.
        /// Counts live in affiliationStruct at value minus 1: total = 9 maps to index 8. favourite
        /// and total are view modes rather than card affiliations, and length only sizes the array.
        /// </summary>
        public enum AffilicationType
        {
            matori = 1,
            police,
            revel,
            tuduku,
            kujo,
            seo,
            other,
            favourite,
            total,
            length
        }

        /// <summary>
        /// Indices into the inherited easingObject and uiObject arrays used in Init, ChangeSort,
        /// ChangeAffiliation and Delete.
        /// </summary>
        public enum EasingUIObjectType
        {
            afficicationSelect,
            sortSelect,
            skillChangeBtn,
            returnScreen
        }

        /// <summary>
        /// Indices into selectWindow; Init, ChangeAffiliation and ChangeSort read affilication as
        /// the affiliation window and sort as the sort window.
        /// </summary>
        public enum EasingSelectWindow
        {
            affilication,
            sort
        }

        /// <summary>
        /// Value 0 or 1 is also used as the favourite button image index and compared with a card's
        /// favorite field (1 = favourite) in ExtractionCard.
        /// </summary>
        private enum FavouriteState
        {
            favourite_off,
            favourite_on
        }

        [SerializeField] private Transform parent;
        /// <summary>
        /// Card objects under parent, reused across affiliation changes. Objects beyond
        /// cardActiveCount may stay in the list after deleteCard, because it never removes entries.
        /// </summary>
        private List<MemberCard> card = new List<MemberCard>();
        /// <summary>
        /// Declared but not referenced anywhere in this class.
        /// </summary>
        private List<int> affilicationMember = new List<int>();

        /// <summary>
        /// Snapshot taken in Init; addCard and changeCard index it in parallel with
        /// teamList.CardInfo().
        /// </summary>
        private api.PartyListAPI.CardList[] cardList;          // 読み込んだプレイヤーのカード一覧

        [SerializeField] private Sprite[] titleStateImg;
        [SerializeField] private Sprite[] descriptionImgs;
        /// <summary>
        /// Title and description images, taken from easingObject slots 5 and 6 in Init and swapped
        /// by screen state or favourites mode.
        /// </summary>
        private EasingUIImage titleImg;
        private EasingUIImage descriImg;


        [SerializeField] private SelectWindow[] selectWindow;
        [SerializeField] private ChangeCharaWin changeCharaWin;   //ウィンドウ（キャラチェンジ）
        //お気に入り警告用ワン
        [SerializeField] private EasingWindow affilicationWarningWin;

        private SelectButtonObj favouriteBtn;
        //画面管理
        ScreenManager screenMana;

        public static MemberScreen Instance;

        /// <summary>
        /// Toggled by Favourite; while on, taps mark favourites instead of opening windows, and
        /// each re-sort reapplies the marks.
        /// </summary>
        FavouriteState favoState = FavouriteState.favourite_off;

        //どっから来たかのフラグ。
        private ScreenManager.MemberScreenState preState;

        private TeamSelectScreenController.MemberScreenTitleState curState;

        /// <summary>
        /// Party slot card set by FadeIn, passed to ChangeParyMemberWinInit when a card is tapped
        /// in a state other than normal or cardAll.
        /// </summary>
        private int partymemberID = 0;

        /// <summary>
        /// Ten slots: per-affiliation counts at enum value minus 1, the favourite count at index 7
        /// and the overall card count at index 8.
        /// </summary>
        private Affiliation[] affiliationStruct = new Affiliation[(int)AffilicationType.length];

        /// <summary>
        /// Number of cards shown for the current selection; ChangeAffiliation compares it with the
        /// new selection's total to decide between adding and deleting cards.
        /// </summary>
        private int previousTotal;

        /// <summary>
        /// Enum value of the affiliation being shown, also saved under the "affiliation"
        /// PlayerPrefs key.
        /// </summary>
        private int curAffilication;
        TeamListAPIManager teamList;

        /// <summary>
        /// Tap handlers filled by ckickEventEntry: index 0 for the normal state, index 1 for the
        /// cardAll state.
        /// </summary>
        List<System.Action<bool, int>> clickEventType = new List<System.Action<bool, int>>();

        /// <summary>
        /// Filter flags read by ExtractionCard; a false flag hides matching cards.
        /// </summary>
        bool isFavorite = true;     //お気に入り
        bool isMatori = true;       //マトリ
        bool isPolice = true;       //警察
        bool isRevel = true;        //情報屋
        bool isTsuduki = true;      //都築兄弟
        bool isKujo = true;         //九条
        bool isSeo = true;          //瀬尾研
        bool isOther = true;        //その他

        bool isRare_N = true;       //レアリティN
        bool isRare_R = true;       //レアリティR
        bool isRare_SR = true;      //レアリティSR
        bool isRare_SSR = true;     //レアリティSSR
        bool isRare_UR = true;      //レアリティUR

        bool isLS_a = true;         //リミッターa
        bool isLS_b = true;         //リミッターb
        bool isLS_c = true;         //リミッターc
        bool isLS_d = true;         //リミッターd
        bool isLS_e = true;         //リミッターe

        bool isPS_Delete = true;    //追い出し凸
        bool isPS_Change = true;    //交代凸
        bool isPS_Start = true;     //開始時
        bool isPS_Recover = true;   //回復
        bool isPS_Touch = true;     //タッチ
        bool isPS_Gimmick = true;   //ギミック
        bool isPS_Boss = true;      //ボス戦
        bool isPS_Score = true;     //スコアアップ
        bool isPS_a = true;         //特殊効果a
        bool isPS_b = true;         //特殊効果b

        /// <summary>
        /// Key functions indexed by SortButtonObjType. Each one also sets ascendingOrder as a side
        /// effect.
        /// </summary>
        List<System.Func<int, long>> sortType = new List<System.Func<int, long>>();

        //どちらでソートするかをFlagで管理
        private static bool ascendingOrder;
        /// <summary>
        /// Count of leading entries in card that hold shown cards; callQuickSort sorts exactly this
        /// many.
        /// </summary>
        private int cardActiveCount;

        /// <summary>
        /// Publishes this instance through the static Instance field and caches the
        /// TeamListAPIManager singleton before Init runs.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            teamList = SingletonMonoBehaviour<TeamListAPIManager>.Instance;
        }

        // セーブメソッド
        private void saveState(string saveData, int _value)
        {
            PlayerPrefs.SetInt(saveData, _value);
            PlayerPrefs.Save();
        }

        // ロードメソッド
        private int loadState(string saveData)
        {
            // Returns -1 when the key has never been saved; callers treat that as "use the
            // default".
            return PlayerPrefs.GetInt(saveData, -1);
        }

        public void DeleteCardObject()
        {
            // Destroys every card object and empties the list, which leaves cardActiveCount
            // unchanged.
            for (int i = 0; i < card.Count; i++)
            {
                Destroy(card[i].gameObject);
            }
            card.Clear();
        }

        public override void Init()
        {
            // Must run before initCard, because addCard reads cardList and cardTotal() reads the
            // count set on the next line.
            cardList = teamList.CardInfo(); //受け取った枚数表示用に、ここでカード情報を取得しておく
            // Index 8 is the total slot (AffilicationType.total - 1), so cardTotal() and the
            // initCard loops get the full card count.
            affiliationStruct[8].total = cardList.Length;

            int stateSaveData = loadState("affiliation");
            // Any saved value of 0 or below, including the -1 for "never saved", falls back to 1
            // (matori).
            int affiation = stateSaveData > 0 ? stateSaveData : 1;

            screenMana = SingletonMonoBehaviour<ScreenManager>.Instance;

            // Builds the card objects, per-affiliation counts and sort table, and performs the
            // first sort.
            initCard(affiation);
            // Handlers must be registered before any tap, since CardClickEvent indexes
            // clickEventType directly.
            ckickEventEntry();


            //チルトインチルトアウトのボタンを作成
            selectWindow[(int)EasingSelectWindow.sort].ChangeSort((int)SortButtonObjType.card);

            // Both windows' buttons call back into ChangeAffiliation or ChangeSort with their own
            // value.
            for (int i = 0; i < selectWindow[(int)EasingSelectWindow.affilication].selectBtn.Length; i++)
            {
                selectWindow[(int)EasingSelectWindow.affilication].selectBtn[i].InitBtn(ChangeAffiliation);
            }

            for (int i = 0; i < selectWindow[(int)EasingSelectWindow.sort].selectBtn.Length; i++)
            {
                selectWindow[(int)EasingSelectWindow.sort].selectBtn[i].InitBtn(ChangeSort);
            }

            // 所属ボタンと並び替えボタンの初期化
            //所属
            for (int i = 0; i < 2; i++)
            {
                // The first two easing objects are the buttons that open the affiliation and sort
                // windows.
                EasingWindowSwitchBtn easingWindow = (EasingWindowSwitchBtn)easingObject[i];
                easingWindow.InitWindow(EasingWindowOpen);
            }

            //お気に入り初期化
            affilicationWarningWin.easingBtn[0].Decision(afilicataionWinClose);

            // The favourites toggle sits at uiObject slot 0 and starts with the favourite_off
            // image.
            favouriteBtn = (SelectButtonObj)uiObject[(int)EasingUIObjectType.afficicationSelect];
            favouriteBtn.InitBtn(Favourite);
            EasingUIBtn returnScreenBtn = (EasingUIBtn)easingObject[(int)EasingUIObjectType.returnScreen];
            returnScreenBtn.Decision(ReturnOnClick);

            // 状態切り替えボタンの初期化
            ChangeButton chdBtn = (ChangeButton)easingObject[(int)EasingUIObjectType.skillChangeBtn];
            chdBtn.ChangeDisp(ChangeDisp);
            // onFadeInBefore writes to these two images, so they must be set before the first
            // fade-in.
            titleImg = easingObject[5];
            descriImg = easingObject[6];
            // Starts the endless thumbnail streaming loop; it runs for as long as this component
            // runs coroutines.
            StartImageCheck();
        }

        private void StartImageCheck()
        {
            StartCoroutine(ImageCheckCoroutine());
        }

        /// <summary>
        /// ビューレンジの範囲内であればサムネイル画像を、そうでなければローディング画像をセット
        /// </summary>
        /// <returns>The check coroutine.</returns>
        private IEnumerator ImageCheckCoroutine()
        {
            while (true)
            {
                // Yields first, so each pass runs one frame later and sees that frame's layout and
                // scroll position.
                yield return null;

                RectTransform rectViewRange = ViewRange.GetComponent<RectTransform>();
                // Treats ViewRange's x position as its centre. For x = 500 and width 800, left =
                // 100 and right = 900, and only cards whose x lies strictly between those bounds
                // count as visible.
                viewRangeLeft = ViewRange.transform.position.x - rectViewRange.sizeDelta.x / 2;
                viewRangeRight = viewRangeLeft + rectViewRange.sizeDelta.x;

                for (int i = 0; i < card.Count; i++)
                {
                    ViewRangeCheck(i);
                }
            }
        }

        [SerializeField]
        GameObject ViewRange;
        float viewRangeLeft;
        float viewRangeRight;

        /// <summary>
        /// ビューレンジの範囲内かを判定し、範囲内であればサムネイル画像を、そうでなければローディング画像をセットする
        /// </summary>
        /// <param name="i">The index.</param>
        private void ViewRangeCheck(int i)
        {
            // Uses only the horizontal position, so the range check suits a list that scrolls
            // sideways.
            float cardPositionX = card[i].gameObject.transform.position.x;
            Image image = card[i].gameObject.GetComponent<Image>();
            Image imageName = card[i].gameObject.transform.FindChild("name").gameObject.GetComponent<Image>();

            // Inactive cards are skipped in both branches, so their sprites are left as they are.
            if (viewRangeLeft < cardPositionX && cardPositionX < viewRangeRight)
            {
                if (card[i].gameObject.activeInHierarchy)
                {
                    // A placeholder is set first so the name read next cannot hit a null sprite.
                    if (image.sprite == null)
                    {
                        image.sprite = Resources.Load<Sprite>("Sprite/iconl_loading");
                    }
                    string spriteName = image.sprite.name;
                    // MemberCard receives the current sprite name, and the flags choose the body
                    // image here and the name image below.
                    card[i].GetImageIcon(spriteName, true, false);

                    if (imageName.sprite == null)
                    {
                        imageName.sprite = Resources.Load<Sprite>("Sprite/iconl_name_clear");
                    }
                    string spriteNameName = imageName.sprite.name;
                    card[i].GetImageIcon(spriteNameName, false, true);
                }
            }
            else
            {
                if (card[i].gameObject.activeInHierarchy)
                {
                    if (image.sprite == null)
                    {
                        image.sprite = Resources.Load<Sprite>("Sprite/iconl_loading");
                    }
                    // A card that left the range releases its thumbnail texture and shows the
                    // loading placeholder again. Cards already on the placeholder are left as they
                    // are, so the shared placeholder is never unloaded.
                    if (image.sprite.name != "iconl_loading")
                    {
                        Resources.UnloadAsset(image.sprite.texture);
                        image.sprite = Resources.Load<Sprite>("Sprite/iconl_loading");
                    }

                    if (imageName.sprite == null)
                    {
                        imageName.sprite = Resources.Load<Sprite>("Sprite/iconl_name_clear");
                    }
                    // Same release-and-replace step for the name image, keyed on the name
                    // placeholder.
                    if (imageName.sprite.name != "iconl_name_clear")
                    {
                        Resources.UnloadAsset(imageName.sprite.texture);
                        imageName.sprite = Resources.Load<Sprite>("Sprite/iconl_name_clear");
                    }
                }
            }
        }

        //お気に入り解除警告
        private void afilicataionWinClose()
        {
            StartCoroutine(affilicationWarningWin.WindowClose());
        }

        //気に入りから戻る
        public void ReturnOnClick()
        {
            PlayeSE(SeType.Decision);
            if (favoState == FavouriteState.favourite_on)
            {
                favoState = FavouriteState.favourite_off;
                favouriteBtn.ChangeBtnImg((int)favoState);


                titleImg.SetImage(titleStateImg[(int)preState]);
                descriImg.SetImage(descriptionImgs[(int)preState]);

                for (int i = 0; i < card.Count; i++)
                {
                    card[i].FavoriteFrameDelete();
                    card[i].DarkImage(false);
                    Debug.Log("FavoriteAfficication : " + curAffilication);

                    // In the favourites view, cards that are no longer favourites are removed from
                    // the list before returning.
                    if (curAffilication == (int)AffilicationType.favourite)
                    {
                        if (teamList.CheckFavoriteCard(card[i].CardID) == 0)
                        {
                            card[i].Delete();
                        }
                    }
                }
            }
            // Returns to the team screen whether or not favourites mode was on.
            screenMana.ReturnMember_Team();
        }

        // お気に入りボタン
        public void Favourite()
        {
            Debug.Log("お気に入りボタン");
            PlayeSE(SeType.Decision);
            // Flips the mode and updates the button image with the same 0 or 1 value.
            favoState = favoState == FavouriteState.favourite_on ? FavouriteState.favourite_off : FavouriteState.favourite_on;
            favouriteBtn.ChangeBtnImg((int)favoState);

            if (favoState == FavouriteState.favourite_on)
            {
                // Image index 3 holds the favourites-mode title and description.
                int type = 3;
                titleImg.SetImage(titleStateImg[type]);
                descriImg.SetImage(descriptionImgs[type]);

                for (int i = 0; i < card.Count; i++)
                {

                    card[i].ChangeFavorite(teamList.CheckFavoriteCard(card[i].CardID));
                    // CheckFavoriteCard returns 1 for a favourite; favourites are shown darkened
                    // so the player can see which ones are already chosen.
                    card[i].DarkImage(teamList.CheckFavoriteCard(card[i].CardID) == 1 ? true : false);
                }
            }
            else
            {
                // With no favourites there is nothing to send, so the view is restored at once.
                // Otherwise the whole favourite list goes to the server, and callBack finishes the
                // switch when the reply arrives.
                if (teamList.FavoriteCardList_Array().Length == 0)
                {
                    changeNormalScreen();
                }
                else
                {
                    new api.FavoriteAPI(teamList.FavoriteCardList_Array()).Issue(callBack);
                }
            }


        }

        //お気に入り解除時の動作
        private void changeNormalScreen()
        {
            titleImg.SetImage(titleStateImg[(int)preState]);
            descriImg.SetImage(descriptionImgs[(int)preState]);

            int[] delteList = teamList.DeleteFavoriteCard();

            for (int i = 0; i < card.Count; i++)
            {
                card[i].FavoriteFrameDelete();
                card[i].DarkImage(false);
            }
        }

        // コールバック関数
        private void callBack(string result)
        {
            Debug.Log("Favorite Result : " + result);
            // Snapshot of the IDs before the update, needed to count favourites that were removed.
            int[] preFavoCard = teamList.FavoriteCards();       //登録前のお気に入りカードのID群
            teamList.CallFavoriteMemmber(result);               //BINにしたお気に入りのカードID群を更新
            changeNormalScreen();

            int count = 0;

            if (curAffilication == (int)AffilicationType.favourite)
            {
                Debug.Log("preFavoCard.Length : " + preFavoCard.Length);
                Debug.Log("teamList.FavirteCardLength : " + teamList.FavirteCardLength());

                // 追加されたカード数
                int plusCardCount = teamList.FavirteCardLength() - preFavoCard.Length;

                if (plusCardCount <= 0)
                {
                    //削除したお気に入りカード数を取得
                    for (int i = 0; i < preFavoCard.Length; i++)
                    {
                        // Counts favourites from the snapshot that are no longer favourites after
                        // the update.
                        if (teamList.CheckFavoriteCard(preFavoCard[i]) == 0)
                        {
                            count++;
                        }
                    }
                }

                else
                {
                    addFavoriteCard();
                    cardActiveCount = teamList.FavirteCardLength();
                }

                // Keeps previousTotal in step with the favourites list, so a later
                // ChangeAffiliation grows or shrinks from the right count.
                previousTotal += plusCardCount;

                //減った時のすべり
                if (count > 0)
                {
                    Debug.Log("teamList.FavirteCardLength : " + teamList.FavirteCardLength());
                    // Rewrites the leading card objects with the current favourites so the removed
                    // IDs drop off the end.
                    for (int i = 0; i < teamList.FavirteCardLength(); i++)
                    {
                        card[i].gameObject.SetActive(true);
                        Debug.Log("teamList.FavoriteCards()[i] : " + teamList.FavoriteCards()[i]);
                        card[i].InitMemberCard(teamList.FavoriteCards()[i]);
                    }
                    // 後ろから削除する
                    for (int i = 0; i < count; i++)
                    {
                        // deleteCard is 1-based, so with 5 old favourites and count 2 this deletes
                        // card[4] and then card[3], each lowering cardActiveCount.
                        deleteCard(preFavoCard.Length - i);
                    }
                }
            }
            // Runs in every case, putting the remaining cards back into the saved order.
            callQuickSort();
        }

        //カード登録時のスロット追加
        private void addFavoriteCard()
        {
            // Advances only when an existing object is reused. New objects take the first
            // favourites and existing objects take the rest: with 3 objects and 5 favourites, i =
            // 0 and 1 create objects, then card[0..2] get favourites 2 to 4.
            int cardIndex = 0;
            Debug.Log("CardActiveCount : " + cardActiveCount);
            int[] favo_cards = teamList.FavoriteCards();
            for (int i = 0; i < teamList.FavirteCardLength(); i++)
            {
                if (card.Count < teamList.FavirteCardLength())
                {
                    GameObject cardObj = Instantiate((GameObject)Resources.Load("team_select/card"));
                    cardObj.transform.SetParent(parent, false);
                    // Built objects are linked to CardClickEvent so taps reach the handler.
                    card.Add(cardObj.GetComponent<MemberCard>().InitMemberCard(favo_cards[i], true).CardAllBtnInit(CardClickEvent));
                }
                else
                {
                    card[cardIndex].gameObject.SetActive(true);
                    card[cardIndex].InitMemberCard(favo_cards[i], true);
                    cardIndex++;
                }
            }
            Debug.Log("CardActiveCountAfter : " + cardActiveCount);
        }

        //キャラチェンジ
        public void MemberChangeOpen(int cardID)
        {
            Debug.Log("chraID : " + cardID);
            StartCoroutine(memberChangeOpen(cardID));
        }

        IEnumerator memberChangeOpen(int cardID)
        {
            PlayeSE(SeType.WindowOpen);
            // Waits for the window's open animation to finish before loading the card into it.
            yield return StartCoroutine(changeCharaWin.WindowOpen());
            changeCharaWin.Init(cardID);
        }

        //切り替え表示ボタン スキル表示切り替え
        public void ChangeDisp(ChangeBtnType type, int flag)
        {
            PlayeSE(SeType.Decision);
            switch (type)
            {
                case ChangeBtnType.skillDisp:
                    // Forwards flag to each card; the meaning of flag lies inside MemberCard.
                    for (int i = 0; i < card.Count; i++)
                        card[i].SkillNameDisp(flag);
                    break;
            }
        }

        //UI イージングウィンドウ
        public void EasingWindowOpen(EasingSelectWindow type)
        {
            PlayeSE(SeType.WindowOpen);
            // type indexes selectWindow, so EasingSelectWindow values must match the array order.
            StartCoroutine(selectWindow[(int)type].WindowOpen());
        }

        public override void Delete()
        {
            base.Delete();
            // Also removes the affiliation selector, in addition to what the base Delete does.
            easingObject[(int)EasingUIObjectType.afficicationSelect].Delete();
        }

        protected override void onFadeInBefore()
        {
            // CurState also indexes titleStateImg and descriptionImgs, so those arrays must follow
            // the ScreenManager.MemberScreenState order.
            preState = screenMana.CurState;
            titleImg.SetImage(titleStateImg[(int)screenMana.CurState]);
            descriImg.SetImage(descriptionImgs[(int)screenMana.CurState]);
        }

        protected override void onFadeInComplete(bool display)
        {
            // Cards accept touches only after the fade-in has finished.
            base.onFadeInComplete(display);

            for (int i = 0; i < card.Count; i++)
            {
                card[i].RaycastTarget(true);
            }
        }

        public override void FadeIn(MemberScreenTitleState state, int cardID = 0)
        {
            // Starts the fade before storing the state and slot ID.
            FadeIn();
            curState = state;
            Debug.Log("FadeIn_cardID : " + cardID);
            // Both branches store the given ID, so a call without cardID clears any earlier slot.
            if (cardID != 0)
            {
                partymemberID = cardID;
            }
            else
            {
                partymemberID = 0;
            }

        }

        protected override void onFadeOutBefore()
        {
            // Touches are turned off before the base fade-out begins, so cards cannot be tapped
            // during the transition.
            for (int i = 0; i < card.Count; i++)
            {
                card[i].RaycastTarget(false);
            }
            base.onFadeOutBefore();
        }

        //affelication毎のトータル数
        private int affiliTotal(int affiliation)
        {
            // Takes an AffilicationType value, 1-based; for example affiliTotal(9) reads the
            // overall total at index 8.
            return affiliationStruct[affiliation - 1].total;
        }

        //カードのトータル数
        private int cardTotal()
        {
            // The overall card count set in Init; used as the loop bound over teamList.CardInfo()
            // and cardList.
            return affiliTotal((int)AffilicationType.total);
        }

        //所属カウント
        private void countAffiliation(int affiliation)
        {
            // Increments the slot for the card's affiliation value, which is 1-based like the
            // enum.
            affiliationStruct[affiliation - 1].total++;
        }

        //お気に入りカウント
        private void countFavourite(int favorite)
        {
            // Counts only favorite == 1, the same flag ExtractionCard compares with favourite_on.
            if (favorite == 1)
            {
                affiliationStruct[(int)AffilicationType.favourite - 1].total++;
            }
        }

        private void initCard(int affiation)
        {
            curAffilication = affiation;

            // Both branches walk every card, counting affiliations and favourites and creating
            // objects only for cards that match the chosen view.
            if (curAffilication == (int)AffilicationType.total)
            {
                for (int i = 0; i < cardTotal(); i++)
                {
                    Debug.Log("セーブ読み込み：全表示");
                    countAffiliation(teamList.CardInfo()[i].affiliation);
                    countFavourite(teamList.CardInfo()[i].favorite);
                    addCard(affiation, i);
                }
            }
            else
            {
                Debug.Log("セーブ読み込み：全表示以外");
                for (int i = 0; i < affiliationStruct[(int)AffilicationType.total - 1].total; i++)
                {
                    countAffiliation(teamList.CardInfo()[i].affiliation);
                    countFavourite(teamList.CardInfo()[i].favorite);
                    addCard(affiation, i);
                }
            }

            // Called at the end of initCard, so sortType is filled before callQuickSort indexes
            // it.
            sortTypeEntry();
            callQuickSort();
            // Selector slots are 0-based while affiliation values start at 1.
            easingObject[(int)EasingUIObjectType.afficicationSelect].Init(affiation - 1);
            // In the favourites view this is the favourite count made by countFavourite, which
            // ChangeAffiliation later compares with the live favourite list length.
            previousTotal = affiliTotal(affiation);

            Debug.Log("マトリ総数 : " + affiliationStruct[(int)AffilicationType.matori - 1].total);
            Debug.Log("警察総数 : " + affiliationStruct[(int)AffilicationType.police - 1].total);
            Debug.Log("情報屋総数 : " + affiliationStruct[(int)AffilicationType.revel - 1].total);
            Debug.Log("都築兄弟総数 : " + affiliationStruct[(int)AffilicationType.tuduku - 1].total);
            Debug.Log("九条家総数 : " + affiliationStruct[(int)AffilicationType.kujo - 1].total);
            Debug.Log("瀬尾研研究所総数 : " + affiliationStruct[(int)AffilicationType.seo - 1].total);
            Debug.Log("その他総数 : " + affiliationStruct[(int)AffilicationType.other - 1].total);
            Debug.Log("お気に入り総数 : " + affiliationStruct[(int)AffilicationType.favourite - 1].total);
            Debug.Log("全体総数 : " + affiliationStruct[(int)AffilicationType.total - 1].total);

        }

        //カードクリック時にチェンジ
        public void CardClickEvent(bool isHoldDown, int cardID)
        {
            PlayeSE(SeType.Decision);
            // In favourites mode a tap toggles the card's favourite state and returns, never
            // opening the detail or change windows.
            if (favoState == FavouriteState.favourite_on)
            {
                // Removing a favourite lowers the local favourite count, clears darkening on the
                // first object showing this ID, and returns.
                if (teamList.CheckFavoirteCard(cardID))
                {
                    //現状　Fav状態でカードを持っていたら、警告でる。
                    teamList.DeleteFavoriteCard(cardID);
                    affiliationStruct[((int)AffilicationType.favourite - 1)].total--;
                    for (int i = 0; i < card.Count; i++)
                    {
                        if (card[i].CardID == cardID)
                        {
                            card[i].DarkImage(false);
                            card[i].ChangeFavorite(0);
                            return;
                        }
                    }
                }

                // Adding stops here when LimitFavoriteCard reports the limit and shows the warning
                // window instead.
                if (teamList.LimitFavoriteCard())
                {
                    Debug.Log("100枚超えてる");
                    StartCoroutine(affilicationWarningWin.WindowOpen());
                    return;
                }

                // Marks the first object with this ID as a darkened favourite.
                teamList.AddFavoriteCard(cardID);
                for (int i = 0; i < card.Count; i++)
                {
                    if (card[i].CardID == cardID)
                    {
                        card[i].DarkImage(true);
                        card[i].ChangeFavorite(1);
                        return;
                    }
                }
            }

            // Outside favourites mode, the screen state picks the handler: normal uses handler 0,
            // and cardAll uses handler 1, which always opens the detail screen.
            if (screenMana.CurState == ScreenManager.MemberScreenState.normal)
            {
                clickEventType[0](isHoldDown, cardID);
            }
            else if (screenMana.CurState == ScreenManager.MemberScreenState.cardAll)
            {
                clickEventType[1](isHoldDown, cardID);
            }
            else
            {
                // In any other state, a long press still opens the detail view, while a tap opens
                // the change window for the party slot stored by FadeIn.
                if (isHoldDown)
                {
                    Debug.Log("HoldDown");
                    clickEventType[0](isHoldDown, cardID);
                }

                else
                {
                    Debug.Log("ここ！！");
                    StartCoroutine(changeCharaWindOpen(cardID));
                }

            }
        }

        IEnumerator changeCharaWindOpen(int cardID)
        {
            yield return StartCoroutine(changeCharaWin.WindowOpen());
            // The window is filled only after its open animation completes.
            changeCharaWin.ChangeParyMemberWinInit(partymemberID, cardID);
        }

        /// <summary>
        /// Add order sets the indices CardClickEvent relies on: team editing first, show-all
        /// second.
        /// </summary>
        void ckickEventEntry()
        {
            // 編成画面
            clickEventType.Add((isHold, cardID) =>
            {
                // In team editing, a long press opens the card's detail screen and a tap opens the
                // character-change window.
                if (isHold)
                {
                    // キャラデータを鑑賞画面へ格納
                    screenMana.ChangeDetail(ScreenManager.Type.member, cardID);
                }
                else
                {
                    MemberChangeOpen(cardID);
                }
            });

            // 全表示
            clickEventType.Add((isHold, cardID) =>
            {
                // Both branches lead to the same detail screen.
                if (isHold)
                {
                    screenMana.ChangeDetail(ScreenManager.Type.member, cardID);
                }
                else
                {
                    screenMana.ChangeDetail(ScreenManager.Type.member, cardID);
                }
            });
        }

        /// <summary>
        /// Returns false when any enabled filter excludes the card at index i of
        /// teamList.CardInfo(). Affiliations and rarities outside the checked values pass.
        /// </summary>
        bool ExtractionCard(int i)
        {
            //true　編成に表示
            //false　編成に非表示
            Debug.Log("ExtractionCard の中。[i] = " + i);
            api.PartyListAPI.CardList tmp = teamList.CardInfo()[i];

            //お気に入り以外
            if (tmp.favorite == (int)FavouriteState.favourite_on && isFavorite == false)
            {
                return false;
            }

            //所属
            if (tmp.affiliation == (int)AffilicationType.matori)
            {
                if (isMatori == false)
                {
                    return false;
                }
            }
            else if (tmp.affiliation == (int)AffilicationType.police)
            {
                if (isPolice == false)
                {
                    return false;
                }
            }
            else if (tmp.affiliation == (int)AffilicationType.revel)
            {
                if (isRevel == false)
                {
                    return false;
                }
            }
            else if (tmp.affiliation == (int)AffilicationType.tuduku)
            {
                if (isTsuduki == false)
                {
                    return false;
                }
            }
            else if (tmp.affiliation == (int)AffilicationType.kujo)
            {
                if (isKujo == false)
                {
                    return false;
                }
            }
            else if (tmp.affiliation == (int)AffilicationType.seo)
            {
                if (isSeo == false)
                {
                    return false;
                }
            }
            else if (tmp.affiliation == (int)AffilicationType.other)
            {
                if (isOther == false)
                {
                    return false;
                }
            }

            //レアリティ
            if (tmp.rarity == 1)
            {
                if (isRare_N == false)
                {
                    return false;
                }
            }
            else if (tmp.rarity == 2)
            {
                if (isRare_R == false)
                {
                    return false;
                }
            }
            else if (tmp.rarity == 3)
            {
                if (isRare_SR == false)
                {
                    return false;
                }
            }
            else if (tmp.rarity == 4)
            {
                if (isRare_SSR == false)
                {
                    return false;
                }
            }
            else if (tmp.rarity == 5)
            {
                if (isRare_UR == false)
                {
                    return false;
                }
            }
            Debug.Log("このカードはtrue。[i] = " + i);
            return true;

        }

        /// <summary>
        /// Used by initCard. It creates an object for index only if the card belongs to the view:
        /// every card for total, favorite == 1 for favourite, or a matching affiliation value. Each
        /// creation increments cardActiveCount.
        /// </summary>
        private void addCard(int affilication, int index)
        {
            if (affilication == (int)AffilicationType.total)
            {
                GameObject cardObj = Instantiate((GameObject)Resources.Load("team_select/card"));
                cardObj.transform.SetParent(parent, false);
                card.Add(cardObj.GetComponent<MemberCard>().InitMemberCard(cardList[index].id).CardAllBtnInit(CardClickEvent));
                cardActiveCount++;
            }
            else if (affilication == (int)AffilicationType.favourite)
            {
                if (teamList.CardInfo()[index].favorite == 1)
                {
                    GameObject cardObj = Instantiate((GameObject)Resources.Load("team_select/card"));
                    cardObj.transform.SetParent(parent, false);
                    card.Add(cardObj.GetComponent<MemberCard>().InitMemberCard(cardList[index].id).CardAllBtnInit(CardClickEvent));
                    cardActiveCount++;
                }
            }
            else if (affilication == teamList.CardInfo()[index].affiliation)
            {
                GameObject cardObj = Instantiate((GameObject)Resources.Load("team_select/card"));
                cardObj.transform.SetParent(parent, false);
                card.Add(cardObj.GetComponent<MemberCard>().InitMemberCard(cardList[index].id).CardAllBtnInit(CardClickEvent));
                cardActiveCount++;
            }
        }

        /// <summary>
        /// Grows the list for a larger selection by reactivating existing objects first and
        /// creating new ones only while card.Count is below the target. ChangeAffiliation subtracts
        /// the previous total before calling, so with 4 shown and 10 needed, cardActiveCount goes 4
        /// → 0 → 10.
        /// </summary>
        private void addCard(int affilication)                      // 所属を切り替える際に編成表示カードを追加
        {
            int cardIndex = 0;

            if (affilication == (int)AffilicationType.total)
            {
                Debug.Log("全表示ボタンが押されたはず");
                for (int i = 0; i < cardTotal(); i++)
                {
                    // Same reuse pattern as addFavoriteCard: new objects take the earliest cards,
                    // and existing objects take the rest in order.
                    if (card.Count < cardTotal())
                    {
                        GameObject cardObj = Instantiate((GameObject)Resources.Load("team_select/card"));
                        cardObj.transform.SetParent(parent, false);
                        card.Add(cardObj.GetComponent<MemberCard>().InitMemberCard(cardList[i].id).CardAllBtnInit(CardClickEvent));
                        cardActiveCount++;
                    }
                    else
                    {
                        card[cardIndex].gameObject.SetActive(true);
                        card[cardIndex].Init(cardList[i].id, true);
                        cardActiveCount++;
                        cardIndex++;
                    }
                }
            }
            else if (affilication == (int)AffilicationType.favourite)
            {
                Debug.Log("お気に入り : カード追加");
                Debug.Log("CardCount : " + card.Count);
                for (int i = 0; i < teamList.FavirteCardLength(); i++)
                {
                    if (card.Count < teamList.FavirteCardLength())
                    {
                        GameObject cardObj = Instantiate((GameObject)Resources.Load("team_select/card"));
                        cardObj.transform.SetParent(parent, false);
                        card.Add(cardObj.GetComponent<MemberCard>().InitMemberCard(teamList.FavirteCardID(i)).CardAllBtnInit(CardClickEvent));
                        cardActiveCount++;
                    }
                    else
                    {
                        card[cardIndex].gameObject.SetActive(true);
                        // Reused objects here get IDs from cardList, not the favourite list;
                        // changeCard runs right after in ChangeAffiliation and rewrites the first
                        // entries with the favourite IDs.
                        card[cardIndex].Init(cardList[i].id, true);
                        cardActiveCount++;
                        cardIndex++;
                    }
                }
            }
            else
            {
                for (int i = 0; i < cardTotal(); i++)
                {
                    // Only cards of the chosen affiliation count, and the object limit is that
                    // affiliation's total.
                    if (affilication == teamList.CardInfo()[i].affiliation)
                    {
                        if (card.Count < affiliTotal(affilication))
                        {
                            GameObject cardObj = Instantiate((GameObject)Resources.Load("team_select/card"));
                            cardObj.transform.SetParent(parent, false);
                            card.Add(cardObj.GetComponent<MemberCard>().InitMemberCard(cardList[i].id).CardAllBtnInit(CardClickEvent));
                            cardActiveCount++;
                        }
                        else
                        {
                            card[cardIndex].gameObject.SetActive(true);
                            card[cardIndex].Init(cardList[i].id, true);
                            cardActiveCount++;
                            cardIndex++;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// If fewer than gameobj_CardNum objects exist, a new one is added for cardList[i];
        /// otherwise the object at index gameobj_CardNum is reactivated with that card. Either way,
        /// one more card counts as active.
        /// </summary>
        private void AddCard(int gameobj_CardNum, int i)
        {
            if (card.Count < gameobj_CardNum)              // 生成したカードの数の方が多ければ
            {
                Debug.Log("gameobj_CardNum: " + gameobj_CardNum + ",i: " + i);
                GameObject cardObj = Instantiate((GameObject)Resources.Load("team_select/card"));
                cardObj.transform.SetParent(parent, false);
                card.Add(cardObj.GetComponent<MemberCard>().InitMemberCard(cardList[i].id, true).CardAllBtnInit(CardClickEvent));
            }
            else
            {
                Debug.Log("gameobj_CardNum: " + gameobj_CardNum + ",i: " + i);
                card[gameobj_CardNum].gameObject.SetActive(true);
                card[gameobj_CardNum].Init(cardList[i].id, true);
            }
            cardActiveCount++;
        }

        /// <summary>
        /// index is 1-based: deleteCard(5) calls Delete on card[4]. The entry stays in the list,
        /// and only the active count drops.
        /// </summary>
        private void deleteCard(int index)
        {
            card[index - 1].Delete();
            cardActiveCount--;
        }

        //所属ボタン切り替え時のカード変更
        private void changeCard(int affilication)
        {
            int cardIndex = 0;
            Debug.Log("所属 : " + affilication);
            if (affilication == (int)AffilicationType.favourite)
            {
                Debug.Log("所属表示：お気に入り");
                Debug.Log("FavoCardLength : " + teamList.FavirteCardLength());
                Debug.Log("カードカウント : " + card.Count);
                for (int i = 0; i < teamList.FavirteCardLength(); i++)
                {
                    card[i].InitMemberCard(teamList.FavirteCardID(i));
                }
                // Favourites set the active count directly from the live list; the other views
                // rely on the count adjusted by addCard or deleteCard.
                cardActiveCount = teamList.FavirteCardLength();
            }
            else if (affilication == (int)AffilicationType.total)
            {
                Debug.Log("所属表示：全表示");
                for (int i = 0; i < cardTotal(); i++)
                {
                    card[cardIndex].InitMemberCard(cardList[i].id);
                    cardIndex++;
                }
            }
            else
            {
                Debug.Log("所属表示：お気に入り・全表示、以外");
                for (int i = 0; i < cardTotal(); i++)
                {
                    // cardIndex advances only for matching cards, so matches fill card[0],
                    // card[1], and so on with no gaps.
                    if (affilication == teamList.CardInfo()[i].affiliation)
                    {
                        card[cardIndex].InitMemberCard(cardList[i].id);
                        cardIndex++;
                    }
                }
            }


            // Reapplies favourite marks, because the objects now show different cards.
            if (favoState == FavouriteState.favourite_on)
            {
                for (int i = 0; i < card.Count; i++)
                {
                    card[i].ChangeFavorite(teamList.CheckFavoriteCard(card[i].CardID));
                    card[i].DarkImage(teamList.CheckFavoriteCard(card[i].CardID) == 1 ? true : false);
                }
            }
            callQuickSort();
        }

        // 編成画面のカード一覧の所属選択切り替え
        public void ChangeAffiliation(int affiliation)
        {
            saveState("affiliation", affiliation);
            curAffilication = affiliation;
            selectWindow[(int)EasingSelectWindow.affilication].ChangeAffilication(affiliation);
            // The favourites view uses the live list length rather than the counted total, since
            // favourites change at run time.
            int total = affiliation != (int)AffilicationType.favourite ? affiliTotal(affiliation) : teamList.FavirteCardLength();
            Debug.Log("total : " + total);
            Debug.Log("previousTotal : " + previousTotal);
            if (previousTotal < total)
            {
                Debug.Log(((int)(total - previousTotal)) + "枚追加");
                Debug.Log("CardActiveCount : " + cardActiveCount);
                Debug.Log("PreviousTotal : " + previousTotal);
                // Removes the previous count first, so addCard's increments leave cardActiveCount
                // equal to the new total.
                cardActiveCount -= previousTotal;
                addCard(affiliation);
            }
            else
            {
                Debug.Log("PreviousTotal : " + previousTotal);
                Debug.Log("affiliTotal(affiliation) : " + total);
                Debug.Log((previousTotal - total) + "枚削除");
                // Shrinks from the back. With previousTotal 10 and total 4, deleteCard(10) down to
                // deleteCard(5) removes card[9] through card[4].
                for (int i = previousTotal; i > total; i--)
                {
                    deleteCard(i);
                }
            }
            // Runs after the size change, so the needed objects exist before their IDs are
            // assigned and sorted.
            changeCard(affiliation);
            easingObject[(int)EasingUIObjectType.afficicationSelect].Init(affiliation - 1);
            Debug.Log("affilicationCange : " + affiliation);
            Debug.Log("FavirteCardLength : " + teamList.FavirteCardLength());
            // Stored after the change, so the next switch compares against what is now shown.
            previousTotal = affiliation != (int)AffilicationType.favourite ? affiliTotal(affiliation) : teamList.FavirteCardLength();
            Debug.Log("現在のカード枚数 : " + card.Count);
            StartCoroutine(selectWindow[(int)EasingSelectWindow.affilication].WindowClose());
        }

        // 並び替え
        private void sortTypeEntry()                                                                // 所属やソートタイプ変更の度にソートする項目を計算しないで済むように格納
        {
            // Add order must match SortButtonObjType: get_old maps to date ascending (oldest
            // first) and get_new to date descending.
            sortType.Add(SortByCardId);                                                             // カードのID順
            sortType.Add(SortByCharaId);                                                            // みんなのID順
            sortType.Add(SortByLevelDescending);                                                    // 絆レベル降順
            sortType.Add(SortByLevelAscending);                                                     // 絆レベル昇順
            sortType.Add(SortByRarityDescending);                                                   // レアリティ降順
            sortType.Add(SortByRarityAscending);                                                    // レアリティ昇順
            sortType.Add(SortByDateAscending);                                                      // 入手日時昇順
            sortType.Add(SortByDateDescending);                                                     // 入手日時降順
        }

        // 昇順・降順切り替え
        public void ChangeSort(int type)
        {
            // The saved value is what callQuickSort reads, so it must be written before the sort
            // below.
            saveState("sort", type);
            easingObject[(int)EasingUIObjectType.sortSelect].Init(type);
            selectWindow[(int)EasingSelectWindow.sort].ChangeSort(type);
            callQuickSort();
            StartCoroutine(selectWindow[(int)EasingSelectWindow.sort].WindowClose());
        }

        /// <summary>
        /// ソート  
        /// </summary>
        private void callQuickSort()
        {
            Debug.Log("cardActiveCount : " + cardActiveCount);
            // Keys are built only for the live leading objects; with none live the method returns
            // without changes.
            cardTmp[] tmp = new cardTmp[cardActiveCount];

            int nea = loadState("sort");
            // Falls back to card-ID order when no sort has been saved.
            int state = nea >= 0 ? nea : (int)SortButtonObjType.card;
            for (int i = 0; i < cardActiveCount; i++)
            {
                // Each key call also sets ascendingOrder, so the direction matches the chosen key
                // by the time sorting starts.
                tmp[i] = new cardTmp(card[i].CardID, sortType[state](i));
            }


            if (tmp.Length == 0)
            {
                return;
            }

            // The objects stay in place and only their content changes: card[i] is re-initialised
            // with the i-th sorted ID.
            tmp = multiKeySort(tmp);
            for (int i = 0; i < tmp.Length; i++)
            {
                card[i].InitMemberCard(tmp[i].id, true);
                // Re-initialising clears the favourite look, so it is applied again while
                // favourites mode is on.
                if (favoState == FavouriteState.favourite_on)
                {
                    card[i].ChangeFavorite(teamList.CheckFavoriteCard(card[i].CardID));
                    card[i].DarkImage(teamList.CheckFavoriteCard(card[i].CardID) == 1 ? true : false);
                }
            }
        }               // ソートメソッド
        /// <summary>
        /// Copies into a list, sorts it with CompareCardTmpId, and returns a new array, leaving
        /// items as passed.
        /// </summary>
        private cardTmp[] multiKeySort(cardTmp[] items)                                       // ソートメソッド 多次元ソート
        {
            List<cardTmp> tmpL = new List<cardTmp>(); 
            // 要素をコピー
            tmpL.AddRange(items);
            tmpL.Sort(CompareCardTmpId);
            items = tmpL.ToArray();

            return items;
        }
        /// <summary>
        /// Orders by key in the direction of ascendingOrder and breaks ties by card ID in the same
        /// direction. For rarity descending, (id 3, 4), (id 1, 4) and (id 2, 5) sort as 2, 3, 1.
        /// </summary>
        private static int CompareCardTmpId(cardTmp x, cardTmp y)                             // 多次元ソートの第二引数以上のための比較メソッド
        {
            //昇順 or 降順でフラグ切り替え// 昇順
            if (ascendingOrder)
            {
                // Ascending: the smaller key comes first.
                if (x.tmp > y.tmp)
                {
                    return 1;
                }
                else if (x.tmp < y.tmp)
                {
                    return -1;
                }
                else
                {
                    if (x.id > y.id)
                    {
                        return 1;
                    }
                    else if (x.id < y.id)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            // 降順
            else
            {
                // Descending: the larger key comes first, and ties put the larger ID first.
                if (x.tmp < y.tmp)
                {
                    return 1;
                }
                else if (x.tmp > y.tmp)
                {
                    return -1;
                }
                else
                {
                    if (x.id < y.id)
                    {
                        return 1;
                    }
                    else if (x.id > y.id)
                    {
                        return -1;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Key functions return one card's value and set the shared direction flag read by
        /// CompareCardTmpId.
        /// </summary>
        private long SortByCardId(int index)
        {
            ascendingOrder = true;
            return card[index].CardID;
        }

        private long SortByCharaId(int index)
        {
            ascendingOrder = true;
            return card[index].CharaID;
        }

        /// <summary>
        /// Kizuna-level keys use Level; this descending variant puts the highest first.
        /// </summary>
        private long SortByLevelDescending(int index)
        {
            ascendingOrder = false;
            return card[index].Level;
        }

        private long SortByLevelAscending(int index)
        {
            ascendingOrder = true;
            return card[index].Level;
        }

        /// <summary>
        /// Rarity descending puts the rarest cards first.
        /// </summary>
        private long SortByRarityDescending(int index)
        {
            ascendingOrder = false;
            return card[index].Rarity;
        }

        private long SortByRarityAscending(int index)
        {
            ascendingOrder = true;
            return card[index].Rarity;
        }

        /// <summary>
        /// DateTime is the acquisition time; ascending lists the oldest cards first.
        /// </summary>
        private long SortByDateAscending(int index)
        {
            ascendingOrder = true;
            return card[index].DateTime;
        }

        /// <summary>
        /// Descending lists the newest cards first.
        /// </summary>
        private long SortByDateDescending(int index)
        {
            ascendingOrder = false;
            return card[index].DateTime;
        }
    }
}
