/*
 * Drives the party carousel screen. Three TeamPanels sit at leftPos, centerPos and rightPos, 800
 * units apart. selectParty is the centered panel, and get_left/rightPartyNum wrap indices within 0
 * to 2. A drag (SwipeStart, OnDrug, SwipeFinish) or a tab tap (TeamSelect) slides the panels
 * through RightAdjust or LeftAdjust. Those switch selectParty at once, and FinishMoving reopens
 * input when the tween ends. canSwipe and locked block overlapping moves, and a tab tapped during
 * a slide is queued in pendingTeam. Member changes are written into the party array returned by
 * TeamListAPIManager.PartyInfo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace TeamSelect {
    public class TeamScreen : TeamSelectScreenController {
        [SerializeField]
        TeamPanel[] teams;
        [SerializeField]
        DisplayWindow disWin;
        /// <summary>
        /// Filled from uiObject[0] to uiObject[2] in Init, one tab per party.
        /// </summary>
        TeamSelectBtn[] teamSelectBtn = new TeamSelectBtn[3];
        /// <summary>
        /// Member uuids of the centered party, refreshed by setParyt after every change of
        /// selectParty.
        /// </summary>
        int[] partyMember = new int[4];
        multi.UIBtn homeCharaSetBtn;
        multi.UIBtn backgroundSetBtn;
        /// <summary>
        /// -50000 means no drag has started, and OnDrug ignores movement while it holds this value.
        /// </summary>
        float tapPoint = -50000;
        bool canSwipe = true;
        /// <summary>
        /// Equals the horizontal spacing between the three panel positions and sets the swipe
        /// thresholds.
        /// </summary>
        float objWidth = 800;
        Vector2 centerPos = new Vector2(0, -170), rightPos = new Vector2(800, -170), leftPos = new Vector2(-800, -170);
        api.PartyListAPI.Party[] party;
        [SerializeField]
        PartyDataManager Party;
        public static TeamScreen Instance;
        bool isSelect = false;
        int selectedMemberID;
        int selectParty = 0;
        public enum UIType {
            homeCharaSet = 0,
        }
        protected override void Awake() {
            base.Awake();
            Instance = this;
        }
        void saveState(string saveData, int _value) {
            PlayerPrefs.SetInt(saveData, _value);
            PlayerPrefs.Save();
        }
        int loadState(string saveData) {
            return PlayerPrefs.GetInt(saveData, -1);
        }
        public override void Init() {
            party = torretroLib.SingletonMonoBehaviour<TeamListAPIManager>.Instance.PartyInfo();
            selectParty = Party.SelectedParty;
            setParyt();
            // loadState returns -1 when nothing is saved, so a missing or non-positive id becomes
            // background 1. The value is then saved so later reads find it.
            int bgId = (loadState("bgId") > 0) ? loadState("bgId") : 1;
            saveState("bgId", bgId);
            // The centered party goes to the middle and its wrapped neighbours go to the sides.
            // For example, selectParty 0 puts party 2 on the left and party 1 on the right.
            teams[selectParty].InitPanel(party[selectParty].member, centerPos);
            teams[get_leftPartyNum(selectParty)].InitPanel(party[get_leftPartyNum(selectParty)].member, leftPos);
            teams[get_rightPartyNum(selectParty)].InitPanel(party[get_rightPartyNum(selectParty)].member, rightPos);
            for (int i = 0; i < teamSelectBtn.Length; i++) {
                // Layout of uiObject: 0 to 2 are the tabs, 3 sets the home character, 4 sets the
                // background, 5 opens the skill display. easingObject 2 and 3 are the change and
                // return buttons.
                teamSelectBtn[i] = (TeamSelectBtn)uiObject[i];
                teamSelectBtn[i].InitBtn(TeamSelect);
            }
            // Highlights the current tab without invoking TeamSelect, so no slide starts.
            teamSelectBtn[selectParty].OnBtn();
            homeCharaSetBtn = (multi.UIBtn)uiObject[3];
            homeCharaSetBtn.Decision(ChangeHomeChara);
            homeCharaSetBtn.GetImage(torretroLib.SingletonMonoBehaviour<TeamListAPIManager>.Instance.HomeCharacterInfo().systemName + "_icons", multi.FileMoveWatcher.FileType.CardIcons);
            backgroundSetBtn = (multi.UIBtn)uiObject[4];
            backgroundSetBtn.GetImage("bg" + bgId + "_icons", multi.FileMoveWatcher.FileType.none);
            backgroundSetBtn.Decision(BackgroundSelect);
            multi.SelectButtonObj c_SkillDisp = (multi.SelectButtonObj)uiObject[5];
            c_SkillDisp.InitBtn(SkillDispOpen);
            multi.EasingUIBtn d_change = (multi.EasingUIBtn)easingObject[2];
            d_change.Decision(ChangeScreenCardAll);
            multi.EasingUIBtn e_return = (multi.EasingUIBtn)easingObject[3];
            e_return.Decision(ReturnScene);
        }
        public void ChangeScreenCardAll() {
            PlayeSE(SeType.Decision);
            torretroLib.SingletonMonoBehaviour<ScreenManager>.Instance.ChangeMember(ScreenManager.MemberScreenState.cardAll);
        }
        //カードスクリーンを閉じる時
        public void ReturnScene() {
            PlayeSE(SeType.WindowClose);
            multi.UIImage.DeleteSprites();
            MemberScreen.Instance.DeleteCardObject();
            torretroLib.SingletonMonoBehaviour<multi.SceneLoadManager>.Instance.LoadNextSceneSpecial();
        }
        public void BackgroundSelect() {
            PlayeSE(SeType.Decision);
            torretroLib.SingletonMonoBehaviour<ScreenManager>.Instance.ChangeBackgroundScreen(true);
        }
        protected override void onFadeInBefore() {
            // Clears the centered panel's cards before refilling it from the latest PartyInfo, and
            // reloads the background icon from the saved id.
            teams[selectParty].Delete();
            party = torretroLib.SingletonMonoBehaviour<TeamListAPIManager>.Instance.PartyInfo();
            if (party == null) {
                Debug.Log("partyがない");
            }
            setParyt();
            backgroundSetBtn.GetImage("bg" + loadState("bgId") + "_icons", multi.FileMoveWatcher.FileType.none);
            teams[selectParty].InitPanel(party[selectParty].member, centerPos);
        }
        public void SelectMemberID(int memberID) {
            isSelect = true;
            PlayeSE(SeType.Decision);
            selectedMemberID = memberID;
        }

        public void SelectMember() {
            isSelect = true;
            PlayeSE(SeType.Decision);
        }

        /// <summary>
        /// Puts changeCharaID into the edited slot. If that card is already in the party, its old
        /// slot receives partyMemberID, so the two cards swap. Example: selectParty 1 and
        /// selectedMemberID 6 target slot 2. If the new card sits in slot 0, slot 0 gets the
        /// previously selected card.
        /// </summary>
        public api.PartyListAPI.Party[] CheckPartyMember(int partyMemberID, int changeCharaID) {
            for (int i = 0; i < party[selectParty].member.Length; i++) {
                if (party[selectParty].member[i].uuid == torretroLib.SingletonMonoBehaviour<TeamListAPIManager>.Instance.Card(changeCharaID).id) {
                    //かぶり
                    Debug.Log("かぶり");
                    //ダブりのやつは今まで選択されていたcardのに変える
                    party[selectParty].member[i].uuid = partyMemberID;
                    break;
                }
            }
            // Treats selectedMemberID as a global index with four slots per party.
            party[selectParty].member[(selectedMemberID - (selectParty * 4))].uuid = changeCharaID;
            return party;
        }
        void setParyt() {
            Debug.Log("SelectParyt : " + selectParty);
            for (int i = 0; i < party[selectParty].member.Length; i++) {
                partyMember[i] = party[selectParty].member[i].uuid;
            }
        }


        public void ChangeHomeChara() {
            PlayeSE(SeType.Decision);
            torretroLib.SingletonMonoBehaviour<ScreenManager>.Instance.ChangeMember(ScreenManager.MemberScreenState.homeCharaSet);
        }
        /// <summary>
        /// Clears the selection and reloads the home character icon through HomeCharaName, which
        /// prefers the home API result.
        /// </summary>
        protected override void onFadeInComplete(bool display) {
            isSelect = false;
            homeCharaSetBtn.Delete();
            homeCharaSetBtn.GetImage(torretroLib.SingletonMonoBehaviour<TeamListAPIManager>.Instance.HomeCharaName() + "_icons", multi.FileMoveWatcher.FileType.CardIcons);
            base.onFadeInComplete(display);
            torretroLib.SingletonMonoBehaviour<ScreenManager>.Instance.ChangeHomeCharaSet(ScreenManager.MemberScreenState.homeCharaSet);
        }
        public void SkillDispOpen() {
            StartCoroutine(skillDispWinOpen());
        }
        /// <summary>
        /// Waits for the window's open coroutine before filling it with the centered party's
        /// members.
        /// </summary>
        IEnumerator skillDispWinOpen() {
            PlayeSE(SeType.WindowOpen);
            yield return StartCoroutine(disWin.WindowOpen());
            disWin.Init(partyMember);
        }
        void setSelectPartyMember(int index, int id) {
            for (int i = 0; i < partyMember.Length; i++) {
                partyMember[index] = id;
            }
        }
        bool locked = false;
        /// <summary>
        /// A team tab tapped while a slide runs; FinishMoving selects it when the slide ends, -1 for none.
        /// </summary>
        int pendingTeam = -1;
        /// <summary>
        /// While a slide is running, the tap is only queued, and a later tap overwrites an earlier
        /// one. Tapping the current party leaves locked false and only resets the other tabs.
        /// </summary>
        public void TeamSelect(int type) {
            if (locked || !canSwipe) {
                pendingTeam = type;
                return;
            }
            if (type != selectParty) {
                locked = true;
            }
            for (int i = 0; i < teamSelectBtn.Length; i++) {
                if (type != teamSelectBtn[i].partyType) {
                    teamSelectBtn[i].ResetTransform(0.1f);
                }
            }
            moveViewPort(type);
        }
        void moveViewPort(int type) {
            if (type == this.selectParty) {
                return;
            }
            canSwipe = false;
            int leftType = get_leftPartyNum(type);
            // With three parties every other party is a neighbour. Example: from 0, tapping 1
            // (whose left neighbour is 0) runs LeftAdjust and brings panel 1 in from the right.
            // Tapping 2 runs RightAdjust and brings panel 2 in from the left.
            if (leftType == selectParty) {
                LeftAdjust();
            } else {
                RightAdjust();
            }
        }
        public void SwipeStart() {
            if (locked || !canSwipe) return;
            // Stores the world-space x so that OnDrug measures the drag in the same space.
            Vector3 tapPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            tapPoint = tapPos.x;
        }
        public void SwipeFinish() {
            // Even when input is blocked, the drag state is reset so the next drag starts fresh.
            if (locked || !canSwipe) {
                tapPoint = -50000;
                differ = 0;
                return;
            }
            canSwipe = false;
            // The threshold is objWidth / 4 = 200. Example: differ 250 runs RightAdjust and shows
            // the left party, while differ -150 snaps the panels back.
            if (Mathf.Abs(differ) > objWidth / 4) {
                if (differ > 0) {
                    RightAdjust();
                } else {
                    LeftAdjust();
                }
                for (int i = 0; i < teamSelectBtn.Length; i++) {
                    if (selectParty != teamSelectBtn[i].partyType) {
                        teamSelectBtn[i].ResetTransform(0.1f);
                    } else {
                        teamSelectBtn[i].OnBtn();
                    }
                }
            } else {
                // Snap back. FinishMoving runs only when the center panel's tween completes.
                int centerPartyNum = this.selectParty;
                teams[(get_leftPartyNum(centerPartyNum))].doAnchorPos(leftPos, 0.5f);
                teams[(get_rightPartyNum(centerPartyNum))].doAnchorPos(rightPos, 0.5f);
                teams[centerPartyNum].doAnchorPos(centerPos, 0.5f).OnComplete(() => FinishMoving());
            }
            tapPoint = -50000;
            differ = 0;
        }
        float differ = 0;
        //ドラッグしている時
        public static bool onSwipe = false;
        public void OnDrug() {
            // Ignores moves when no drag start was recorded or a slide is running.
            if (tapPoint == -50000 || locked || !canSwipe) return;
            Vector3 tapPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float tapNowPoint = tapPos.x;
            float dif = tapNowPoint - tapPoint;
            // Movement beyond one panel width is ignored, and the panels keep their last
            // positions.
            if (Mathf.Abs(dif) > objWidth) {
                return;
            }
            int centerPartyNum = this.selectParty;
            // The center panel is moved through localPosition, and its resulting anchored x is
            // read back so the neighbours sit exactly objWidth to either side.
            teams[centerPartyNum].transform.localPosition = new Vector3(dif, -170, 0);
            float pos = teams[centerPartyNum].anchoredPos.x;
            teams[get_leftPartyNum(centerPartyNum)].anchoredPos = new Vector2(pos - objWidth, -170);
            teams[get_rightPartyNum(centerPartyNum)].anchoredPos = new Vector2(pos + objWidth, -170);
            differ = dif;
            // Set after more than 3 units of drag and cleared in FinishMoving. It is static, so it
            // can be read without an instance.
            if (Mathf.Abs(dif) > 3) onSwipe = true;
        }
        /// <summary>
        /// The right panel jumps to leftPos without tweening. The left panel slides to center and
        /// the center panel slides right. Example from 0: panel 1 jumps left, 2 slides in, 0 slides
        /// right, and selectParty becomes 2 before the tween ends.
        /// </summary>
        void RightAdjust() {
            teams[(get_rightPartyNum(selectParty))].anchoredPos = leftPos;
            teams[(get_leftPartyNum(selectParty))].doAnchorPos(centerPos, 0.5f);
            teams[(selectParty)].doAnchorPos(rightPos, 0.5f).OnComplete(() => FinishMoving());
            selectParty = get_leftPartyNum(selectParty);
            setParyt();
            PlayeSE(SeType.Click);
        }
        /// <summary>
        /// Mirror of RightAdjust. From 0, panel 2 jumps right, panel 1 slides in, and selectParty
        /// becomes 1.
        /// </summary>
        void LeftAdjust() {
            teams[(get_leftPartyNum(selectParty))].anchoredPos = rightPos;
            teams[(get_rightPartyNum(selectParty))].doAnchorPos(centerPos, 0.5f);
            teams[(selectParty)].doAnchorPos(leftPos, 0.5f).OnComplete(() => FinishMoving());
            selectParty = get_rightPartyNum(selectParty);
            setParyt();
            PlayeSE(SeType.Click);
        }
        /// <summary>
        /// Reopens input, then replays a queued tab. pendingTeam is cleared before the call so
        /// TeamSelect can queue again.
        /// </summary>
        void FinishMoving() {
            canSwipe = true;
            onSwipe = false;
            locked = false;
            if (pendingTeam >= 0) {
                int type = pendingTeam;
                pendingTeam = -1;
                TeamSelect(type);
            }
        }
        /// <summary>
        /// Wraps forward: 2 becomes 0.
        /// </summary>
        int get_rightPartyNum(int num) {
            if (num + 1 >= 3) {
                return 0;
            } else {
                return num + 1;
            }
        }
        /// <summary>
        /// Wraps backward: 0 becomes 2.
        /// </summary>
        int get_leftPartyNum(int num) {
            if (num - 1 < 0) {
                return 2;
            } else {
                return num - 1;
            }
        }
    }
}
