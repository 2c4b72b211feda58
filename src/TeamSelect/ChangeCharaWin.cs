/*
 * A confirmation window that compares two cards side by side before a swap, in one of two modes.
 * Init(_value) sets home mode and shows the current home card against the chosen card.
 * ChangeParyMemberWinInit sets party mode and shows a party member against its replacement.
 * Decision sends HomeCharacterAPI or PartyAPI depending on the mode set by the last init call.
 * Both result handlers pass the response to TeamListAPIManager, close the window and return to the
 * member/team screen.
 */
using api;
using torretroLib;
using multi;
using UnityEngine;

namespace TeamSelect
{
    public class ChangeCharaWin : EasingWindow
    {
        [SerializeField]
        CharaDetail[] charaDetail;
        [SerializeField]
        SelectButtonObj[] selectBtn;
        PartyListAPI.CardList card;
        /// <summary>
        /// Chooses which request Decision sends. Whichever init method ran last sets it.
        /// </summary>
        bool isHomeAPI;

        int partyMemberID;
        int changeCharaID;

        protected override void Awake()
        {
            base.Awake();
        }

        // Start is called before the first frame update
        void Start()
        {
            // Slot 0 is wired to cancel and slot 1 to confirm.
            selectBtn[0].InitBtn(Cancel);
            selectBtn[1].InitBtn(Decision);
        }

        public override void Init(int _value)
        {
            isHomeAPI = true;
            card = TeamListAPIManager.Instance.Card(_value);
            charaDetail[0].InitCharaChangeSkill(TeamListAPIManager.Instance.GetHomeCard());
            charaDetail[1].InitCharaChangeSkill(card);
        }

        public void ChangeParyMemberWinInit(int partyMemberID, int changeCharaID)
        {
            isHomeAPI = false;
            this.partyMemberID = partyMemberID;
            this.changeCharaID = changeCharaID;
            Debug.Log("ChngePartyMemeberInit");
            charaDetail[0].InitCharaChangeSkill(TeamListAPIManager.Instance.Card(partyMemberID));
            charaDetail[1].InitCharaChangeSkill(TeamListAPIManager.Instance.Card(changeCharaID));
        }

        public void Decision()
        {
            Debug.Log("OKボタン");
            if (isHomeAPI)
            {
                new api.HomeCharacterAPI(card.systemName, card.characterId).Issue(resultHomeCharacterAPI);
            }
            else
            {
                // Builds the party request from the stored member ID and replacement ID through
                // TeamScreen.
                new api.PartyAPI(TeamScreen.Instance.CheckPartyMember(partyMemberID, changeCharaID)).Issue(resultPartyAPI);
            }
        }

        void resultHomeCharacterAPI(string result)
        {
            TeamListAPIManager.Instance.CallHomeAPI(result);
            changeTeamScreen();
        }

        void resultPartyAPI(string result)
        {
            TeamListAPIManager.Instance.CallParyAPI(result);
            changeTeamScreen();
        }

        void changeTeamScreen()
        {
            // The window-close coroutine is started and the screen switch happens straight away,
            // without waiting for the close to finish.
            StartCoroutine(WindowClose());
            ScreenManager.Instance.ReturnMember_Team();
        }

        public void Cancel()
        {
            Debug.Log("Cancelボタン");
            StartCoroutine(WindowClose());
        }

        public override void FadeOut()
        {
            // Clears every detail panel's images and skill children rather than running the base
            // fade.
            for (var i = 0; i < charaDetail.Length; i++)
            {
                charaDetail[i].Delete();
            }
        }
    }
}
