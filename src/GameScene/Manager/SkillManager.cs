/*
 * Connects the party's leader skill and three sub skills to the battle board and its HUD. Init
 * builds skill instances from prefabs and resets the icons, ready markers, lights and leader
 * gauge. The per-slot countdown lives in StageManager.SubSkill as restTurn against recastTurn: 0
 * means ready, a positive value means counting down, and -1 means spent. SetSubSkillTurn ticks
 * that countdown each turn, and LeaderSubSkill or IconSubSkill fire a skill and restart it.
 * Starter runs board effects on PieceManager.PieceMap, which is indexed x * width + y. Each effect
 * flips a slot in skillendchecker, and skillCheck polls those slots before dropping pieces and
 * resuming play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using GameScene.Skill;
using UnityEngine.UI;
using GameScene.Object;
using multi;
using torretroLib;
using Object = UnityEngine.Object;


namespace GameScene.Manager {
    /// <summary>
    /// Slot 0 is the leader and slots 1 to 3 are sub skills. For that reason IconImg and Lights are
    /// indexed with i - 1, while Readys and IconNums use i directly.
    /// </summary>
    public class SkillManager : Grid {
        //シングルトン化
        public static SkillManager skillMana;

        /// <summary>
        /// Starter passes the skillState field, which starts as Any. Shape skills therefore wait
        /// for taps through Select unless the field is changed. Among the shown code, only
        /// DeleteHeart has a separate branch for Fixed.
        /// </summary>
        public enum SkillState {
            Random, // ランダムで選ぶ
            Any, // ユーザーが選ぶ
            Fixed // 固定で選ばれるタイプに入る
        }

        public enum SubSkillType {
            ran_del = 1,
            des_del = 2,
        }

        [SerializeField]
        [Header("Subskillクラス関係")]
        public GameObject SkillAnimationManager = null;

        /// <summary>
        /// Holds four entries, created by Init or GetSubSkill. A slot stays null when its prefab or
        /// SubSkill component could not be loaded.
        /// </summary>
        private SubSkill[] SubSkills = null;

        [SerializeField]
        private SubSkillPerformance _subPerform = null;

        [SerializeField]
        [Header("画像関係")] // Imgリソース
        private Image[] IconImg = null;

        [SerializeField]
        private Image LeaderGage = null;

        [SerializeField]
        private Text[] IconNums = null; // 数字画像

        [SerializeField]
        private GameObject[] Readys = null; // レデュ画像;

        [SerializeField]
        private GameObject[] Lights = null; // ライト

        [SerializeField]
        private string leaderName;

        public Text[] IconNumss {
            get { return IconNums; }
        }

        [SerializeField]
        private int num;

        /// <summary>
        /// Set to true by LeaderSubSkill and IconSubSkill. Within this class it is otherwise read
        /// only for the log line in SetSubSkillTurn.
        /// </summary>
        public bool isSkillLaunch;

        /// <summary>
        /// Reset to 0 at the start of each SetSubSkillTurn and raised to 1 when any slot reaches 0.
        /// This lets the recast sound play once per turn however many slots become ready.
        /// </summary>
        private int skillrecast; //スキルアイコンが一度に変わるかの確認　すべて変わればreset

        /// <summary>
        /// While true, SetSubSkillTurn returns at once, so no countdown advances.
        /// </summary>
        public bool block;

        private LeaderSkill lSkill;

        SkillState skillState = SkillState.Any;
        /// <summary>
        /// skillcount is the number of shots or shapes an effect makes, and skillpower is the size
        /// or strength. Both are 3 by default and are passed unchanged by Starter.
        /// </summary>
        int skillcount = 3;
        int skillpower = 3;
        /// <summary>
        /// Completion flags for board effects. Starter sets slot 0 to false and slots 1 to 9 to
        /// true. Multi-target effects clear slots 1 to num - 1 and give each target its own index,
        /// so num above 10 would run past the array.
        /// </summary>
        bool[] skillendchecker = new bool[10];

        private void Start() {
            skillMana = this;
        }

        private void Awake() {
        }

        /// <summary>
        /// The callback is stored on the performance object before its coroutine is started, so it
        /// is already in place when the coroutine begins.
        /// </summary>
        public void LeaderSkillAct(SubSkillPerformance.AfterPerformance p) {
            _subPerform.AfterLeaderPerformance = p;
            StartCoroutine(_subPerform.LeaderSkillPerformanceStart());
        }
        // 初期化IconNum

        public void Init(PartyInfo party, DataManager.CardDataManager cardData) {

            // Returns before anything is reset, leaving the UI and SubSkills exactly as they were.
            if (party == null) {
                Debug.LogWarning("SubSkillManager: fail to load Party.");
                return; // fail
            }

            // Replaced on every Init, so instances from an earlier call are no longer referenced
            // here.
            SubSkills = new SubSkill[4];

            // Every marker starts hidden and the gauge starts empty; later countdown calls reveal
            // them as slots become ready.
            foreach (GameObject obj in Readys) {
                obj.SetActive(false);
            }
            foreach (GameObject obj in Lights) {
                obj.SetActive(false);
            }
            LeaderGage.fillAmount = 0;

            for (int i = 0; i < 4; i++) {
                // The leader effect applies only to slot 0. It comes from the card's LeaderSkill
                // unless the stage's debug flag is set, in which case the else-if branch below
                // uses the stage-supplied name and number instead.
                if (i == 0 && cardData.GetCard(party.member[i].uuid).LeaderSkill != null
                    && SceneDataManager.Instance.StageData.isLeaderSkillDebug == false) {
                    //リーダー効果加算
                    var leaderSkillData = cardData.GetCard(party.member[i].uuid).LeaderSkill;
                    // The prefab path is built from the Effect name. A missing prefab silently
                    // skips the leader effect.
                    var prefab = Resources.Load("Prefabs/leaderSkill/" + leaderSkillData.Effect) as GameObject;
                    if (prefab) {
                        var skillComponent = prefab.GetComponent<LeaderSkill>();
                        var skill = Instantiate(skillComponent);
                        // Action is skipped only when a schema instance exists and its aru flag is
                        // set. When there is no instance at all, the effect runs.
                        if (!TorretroSaveDataSchema.instance || !TorretroSaveDataSchema.instance.aru)
                        {
                            skill.Action(leaderSkillData.Value);
                        }

                    }

                } else if (i == 0 && SceneDataManager.Instance.StageData.isLeaderSkillDebug == true) {
                    var prefab = Resources.Load("Prefabs/leaderSkill/" + SceneDataManager.Instance.StageData.leaderskill) as GameObject;
                    if (prefab) {
                        var skillComponent = prefab.GetComponent<LeaderSkill>();
                        var skill = Instantiate(skillComponent);
                        skill.Action(SceneDataManager.Instance.StageData.leaderskillnumber);
                    }
                }

                //スプライト描写
                if (i != 0) {
                    string memberName = cardData.GetCard(party.member[i].uuid).SystemName;
                    StartCoroutine(setSprite(memberName, i));
                }

                //スキル登録
                Debug.Log("subSkillName = " + StageManager.SubSkill[i].systemName);
                // Each slot's prefab is found by the systemName in StageManager.SubSkill[i], so
                // that array must already hold four entries. The clone is handed
                // SkillAnimationManager for its animations.
                var s = Resources.Load<GameObject>("Prefabs/subSkill/" + StageManager.SubSkill[i].systemName);


                if (s) {
                    var subs = s.GetComponent<SubSkill>();
                    if (subs) {
                        SubSkills[i] = Instantiate(subs);
                        SubSkills[i].SkillAnimationmanager = SkillAnimationManager;
                    } else {
                        Debug.Log("SubSkillManager: fail to Load SubSkill Component: " + s.name);
                    }
                } else {
                    Debug.LogWarning("SubskillManager: faail to load SubSkillObj :" + StageManager.SubSkill[i].systemName);
                }

                // アイコンに数を出力
                IconNums[i].text = StageManager.SubSkill[i].restTurn.ToString();
            }
        }

        public IEnumerator GetLeaderSkill(string skillName, DataManager.LeaderSkill leaderName) {

            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + skillName)) {

                yield return www;

                var bundle = www.assetBundle;

                if (bundle != null) {
                    var leader = bundle.LoadAsset<GameObject>(string.Format("{0}.prefab", skillName));
                    // Yielding a plain object in a Unity coroutine only waits one frame.
                    yield return leader;
                    var leaderSkill = leader.GetComponent<LeaderSkill>();

                    var leaderSkillClone = Instantiate(leaderSkill);
                    // Unlike Init, this reads instance without a null check, so a schema instance
                    // must exist when a bundle loads.
                    if (!TorretroSaveDataSchema.instance.aru) {
                        leaderSkillClone.Action(leaderName.Value);
                    }


                    // Unload(false) frees the bundle but keeps assets already loaded from it, so
                    // the instantiated clone stays valid.
                    bundle.Unload(false);
                    Debug.Log("<color=\"green\">" + skillName + ": SE Load Succeed</color>");

                } else {
                    Debug.LogError("Skill Load Failed :" + skillName);
                }
            }
        }

        /// <summary>
        /// Bundle-based version of the sub-skill loading in Init. It writes into SubSkills[i], so
        /// Init must have allocated the array first and i must be 0 to 3.
        /// </summary>
        public IEnumerator GetSubSkill(string skillName, int i) {

            using (WWW www = new WWW("file://" + SceneDataManager.Instance.GameData.CachePath + skillName)) {

                yield return www;

                var bundle = www.assetBundle;

                if (bundle != null) {
                    var obj = bundle.LoadAsset<GameObject>(string.Format("{0}.prefab", skillName));
                    yield return obj;

                    if (obj) {
                        var subs = obj.GetComponent<SubSkill>();
                        if (subs) {
                            SubSkills[i] = Instantiate(subs);
                            SubSkills[i].SkillAnimationmanager = SkillAnimationManager;
                        } else {
                            Debug.Log("SubSkillManager: fail to Load SubSkill Component: " + obj.name);
                        }
                    } else {
                        // The warning names the skill from StageManager.SubSkill[i], not from
                        // skillName.
                        Debug.LogWarning("SubskillManager: faail to load SubSkillObj :" + StageManager.SubSkill[i].systemName);
                    }

                    bundle.Unload(false);
                    Debug.Log("<color=\"green\">" + skillName + ": SE Load Succeed</color>");

                } else {
                    Debug.LogError("Skill Load Failed :" + skillName);
                }


            }
        }

        /// <summary>
        /// Loads the portrait for sub-skill slot i (1 to 3) into IconImg[i - 1]. A locally cached
        /// file is used directly. Otherwise the icon bundle is downloaded from the file server and
        /// registered with FileMoveWatcher under CardIcons.
        /// </summary>
        IEnumerator setSprite(string memberName, int i) {
            // The cached branch contains no yield, so the coroutine finishes within the
            // StartCoroutine call.
            if (File.Exists(DLManager.CachePath + memberName + "_icons")) {
                var icon = DLManager.LoadCache(memberName + "_icons");
                if (icon != null) {
                    IconImg[i - 1].sprite = icon;
                }
            } else {
                var fullPath = SingletonMonoBehaviour<DLManager>.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(memberName + "_icons"));
                using (WWW www = new WWW(fullPath)) {
                    yield return www;

                    var bundle = www.assetBundle;
                    if (bundle != null) {
                        // The sprite inside the bundle is expected to be named memberName +
                        // "_icons.png".
                        var icon = bundle.LoadAsset<Sprite>(string.Format("{0}.png", memberName + "_icons"));
                        FileMoveWatcher.Add(FileMoveWatcher.FileType.CardIcons, memberName + "_icons");
                        if (icon != null) {
                            IconImg[i - 1].sprite = icon;
                        }
                        bundle.Unload(false);
                    } else {
                        Debug.LogError("SkillManager:");
                        print("Fail to Load: " + memberName + "_icons");
                    }
                }
            }
        }


        // スキル後スキル進行
        public void ContinueSubskills() {
            // Forces all four slots to ready at once, regardless of their countdown, and plays the
            // recast sound once after the loop.
            for (int i = 0; i < 4; i++) {
                StageManager.SubSkill[i].restTurn = 0;
                Readys[i].SetActive(true);
                if (i != 0) {
                    Lights[i - 1].SetActive(true);
                } else {
                    // Slot 0 shows readiness as a full gauge instead of a light.
                    LeaderGage.fillAmount = 1;
                }

                IconNums[i].text = 0.ToString();
            }
            AudioManager.PlaySoundEffect(AudioManager.GameSe.skillRecast);
        }

        public void LeaderSubSkill() {

            // The leader fires only when its countdown is not positive and the game is in the
            // Playing state; otherwise the call does nothing.
            if (StageManager.SubSkill[0].restTurn >= 1 ||
                GameManager.curState != GameState.Playing)
                return;

            Debug.Log(SubSkills[0]);
            // The performance runs as a coroutine, so the countdown and UI below are updated right
            // away, before the animation finishes.
            StartCoroutine(_subPerform.SubSkillPerformanceStart(SubSkills[0], 0));


            Readys[0].SetActive(false);

            // Restarting at recastTurn means the gauge refills over that many SetSubSkillTurn
            // calls. For example, with recastTurn 4 the fill goes 0, 0.25, 0.5, 0.75 and then 1.
            StageManager.SubSkill[0].restTurn = StageManager.SubSkill[0].recastTurn;

            IconNums[0].text = StageManager.SubSkill[0].restTurn.ToString();

            LeaderGage.fillAmount = 0;

            isSkillLaunch = true;
            UnityAnalytics.SkillUse(StageManager.SubSkill[0].systemName, StageManager.SubSkill[0].charaname);

        }

        /// <summary>
        /// id must be 1 to 3, because Lights[id - 1] has no entry for the leader. There is no
        /// game-state check here, unlike LeaderSubSkill.
        /// </summary>
        public void IconSubSkill(int id) {

            // Rejects a slot that is still counting down or has been spent (-1).
            if (StageManager.SubSkill[id].restTurn >= 1 || StageManager.SubSkill[id].restTurn == -1)
                return;
            Debug.Log(StageManager.SubSkill[id].restTurn);

            Debug.Log("sbSkill = " + SubSkills[id]);
            StartCoroutine(_subPerform.SubSkillPerformanceStart(SubSkills[id], id));



            Readys[id].SetActive(false);
            Lights[id - 1].SetActive(false);


            // When SubskillRepeat is set, the skill re-enters countdown. Otherwise it becomes -1,
            // which SetSubSkillTurn skips and this method refuses, so it cannot fire again until
            // something resets restTurn.
            if (GameManager.action.SubskillRepeat) {
                StageManager.SubSkill[id].restTurn = StageManager.SubSkill[id].recastTurn;
                IconNums[id].text = StageManager.SubSkill[id].restTurn.ToString();
            } else {
                StageManager.SubSkill[id].restTurn = -1;
                IconNums[id].text = 0.ToString();
            }


            isSkillLaunch = true;

            UnityAnalytics.SkillUse(StageManager.SubSkill[id].systemName, StageManager.SubSkill[id].charaname);
        }

        /// <summary>
        /// Advances every counting slot by one turn. Slots at 0 or -1 are left alone.
        /// </summary>
        public void SetSubSkillTurn(bool resetSKill = false) {
            if (block) {
                return;
            }
            Debug.Log(isSkillLaunch ? "リキャスト消費しない" : "リキャスト消費する");
            skillrecast = 0;
            // Setting every slot to 1 before the loop makes the decrement below bring all four to
            // 0 in this same call. This also revives spent -1 slots.
            if (resetSKill) {
                for (int i = 0; i < 4; i++) {
                    StageManager.SubSkill[i].restTurn = 1;
                }
            }
            for (int i = 0; i < 4; i++) {
                if (StageManager.SubSkill[i].restTurn >= 1) {
                    StageManager.SubSkill[i].restTurn--;

                    var rest = StageManager.SubSkill[i].restTurn;

                    // A slot that reaches 0 shows its ready marker. Sub skills also light up,
                    // while the leader triggers the chargeSkill Live2D motion.
                    if (rest == 0) {
                        Readys[i].SetActive(true);
                        if (i != 0) {
                            Lights[i - 1].SetActive(true);
                        } else {
                            Live2dController.Instance.MotionChange("chargeSkill");
                        }
                        skillrecast = 1;

                    } else {
                        Readys[i].SetActive(false);
                        if (i != 0) {
                            Lights[i - 1].SetActive(false);
                        }
                    }

                    IconNums[i].text = rest.ToString();

                    // Leader gauge fill is the fraction of the recast already elapsed. With
                    // recastTurn 5 and rest 3, the fill is (5 - 3) / 5 = 0.4; at rest 0 it is
                    // full.
                    if (i == 0) {
                        int recastMax = StageManager.SubSkill[i].recastTurn;
                        LeaderGage.fillAmount = (float)(recastMax - rest) / recastMax;
                    }

                }
            }
            if (skillrecast == 1) {
                //音はこちらに　サウンド用意はされている
                AudioManager.PlaySoundEffect(AudioManager.GameSe.skillRecast);
            }
        }

        //ターン表示　10になると写せなくなるので新しく用意
        public void TestRenderSkill(int i) {
            // Rewrites only the number text for slot i; markers and the gauge are not touched.
            int rest = StageManager.SubSkill[i].restTurn;
            IconNums[i].text = rest.ToString();

        }

        /// <summary>
        /// Applies the reduction to sub skills 1 to 3 only; the leader has its own method below.
        /// </summary>
        public void ChangeSubRestTurn(int num) {
            for (int i = 1; i < 4; i++)
                ChangeSubRestTurn(num, i);
        }

        /// <summary>
        /// Slots beyond the array are ignored. The countdown is clamped to 1, never 0: rest 5 with
        /// num 2 gives 3, and rest 2 with num 3 gives 1. A slot already at 0 or -1 also meets the
        /// &lt;= test for any non-negative num and is set back to 1. Only the text is refreshed, so
        /// ready markers update on the next SetSubSkillTurn or DisplaySubSkillState.
        /// </summary>
        public void ChangeSubRestTurn(int num, int No) {
            if (No >= StageManager.SubSkill.Length)
                return;
            if (StageManager.SubSkill[No].restTurn <= num)
                StageManager.SubSkill[No].restTurn = 1;
            else {
                StageManager.SubSkill[No].restTurn -= num;

            }

            IconNums[No].text = StageManager.SubSkill[No].restTurn.ToString();
        }

        public void ChangeLeaderRestTurn(int num) {
            // Unlike the sub-skill version, a ready or spent leader is left untouched.
            if (StageManager.SubSkill[0].restTurn <= 0)
                return;
            if (StageManager.SubSkill[0].restTurn <= num)
                StageManager.SubSkill[0].restTurn = 1;
            else {
                StageManager.SubSkill[0].restTurn -= num;

            }
            IconNums[0].text = StageManager.SubSkill[0].restTurn.ToString();
            // The gauge is refreshed with the same formula as SetSubSkillTurn. With recastTurn 5
            // and rest 4 reduced by 2, rest becomes 2 and the fill becomes 0.6.
            LeaderGage.fillAmount = (float)(StageManager.SubSkill[0].recastTurn - StageManager.SubSkill[0].restTurn) / StageManager.SubSkill[0].recastTurn;
        }

       
        /// <summary>
        /// Redraws markers, numbers and the gauge from the current restTurn values without changing
        /// them. It raises skillrecast but plays no sound.
        /// </summary>
        public void DisplaySubSkillState() {
            for (int i = 0; i < 4; i++) {
                int rest = StageManager.SubSkill[i].restTurn;

                if (rest == 0) {
                    Readys[i].SetActive(true);
                    if (i != 0) {
                        Lights[i - 1].SetActive(true);
                    } else {
                        Live2dController.Instance.MotionChange("chargeSkill");
                    }
                    skillrecast = 1;

                } else {
                    Readys[i].SetActive(false);
                    if (i != 0) {
                        Lights[i - 1].SetActive(false);
                    }
                }

                // A spent slot (-1) hides its markers but keeps whatever number text it already
                // showed.
                if (rest != -1) {
                    IconNums[i].text = rest.ToString();
                    if (i == 0) {
                        int recastMax = StageManager.SubSkill[i].recastTurn;
                        LeaderGage.fillAmount = (float)(recastMax - rest) / recastMax;
                    }
                }
            }
        }

        /// <summary>
        /// Only index 0 passes the continue, so this sets just the leader gauge to one turn short
        /// of full. For example, recastTurn 5 gives 0.8. restTurn itself is not changed.
        /// </summary>
        public void AllSubSkillHaste() {

            for (int i = 0; i < 4; i++) {
                if (i != 0) {
                    continue;
                }
                LeaderGage.fillAmount = (float)(StageManager.SubSkill[i].recastTurn - 1) / StageManager.SubSkill[i].recastTurn;
            }
        }

        public void LeaderSubSkillHaste() {
            // Same gauge result as AllSubSkillHaste, without the loop.
            LeaderGage.fillAmount = (float)(StageManager.SubSkill[0].recastTurn - 1) / StageManager.SubSkill[0].recastTurn;
        }



        public void SkillReset() {
            // Puts every slot at 1 so that the next SetSubSkillTurn makes all of them ready,
            // including spent ones.
            for (int i = 0; i < 4; i++) {
                StageManager.SubSkill[i].restTurn = 1;
            }
        }

        /// <summary>
        /// Runs board effect number skillnum and then waits for it through skillCheck. The chosen
        /// routine must eventually set slot 0, plus any extra slots it clears, back to true. A
        /// number outside 0 to 17 runs nothing, so slot 0 stays false and skillCheck keeps polling.
        /// </summary>
        public void Starter(int skillnum) {
            skillendchecker[0] = false;
            for (int i = 1; i < 10; i++) {
                skillendchecker[i] = true;
            }
            int skillNo = skillnum;
            switch (skillNo) {
                case 0:
                    Shooting(skillState, skillcount);
                    break;
                case 1:
                    RandomShoot(skillcount);
                    break;
                case 2:
                    DeleteHeart(skillState, skillcount);
                    break;
                case 3:
                    DeleteBlock(skillState, skillcount, skillpower);
                    break;
                case 4:
                    DeleteCircle(skillState, skillcount, skillpower);
                    break;
                case 5:
                    DeleteColum(skillState, skillcount, skillpower);
                    break;
                case 6:
                    DeleteRow(skillState, skillcount, skillpower);
                    break;
                case 7:
                    DeleteV(skillState, skillcount);
                    break;
                case 8:
                    DeleteX(skillState, skillcount);
                    break;
                case 9:
                    DeleteCross(skillState, skillcount, skillpower);
                    break;
                case 10:
                    MakeArrow(skillcount);
                    break;
                case 11:
                    DeleteCircumference(skillState, skillcount, skillpower);
                    break;
                case 12:
                    DeleteAsDrawn(skillpower);
                    break;
                case 13:
                    Present(skillpower);
                    break;
                case 14:
                    Cracker(skillpower);
                    break;
                case 15:
                    // Passes skillnum itself, so Machinegan receives 15 and listens for 150 polls.
                    Machinegan(skillnum, skillpower);
                    break;
                case 16:
                    Refresh();
                    break;
                case 17:
                    SkillSwap();
                    break;
            }
            StartCoroutine(skillCheck());
        }

        /// <summary>
        /// Rescans all ten flags every 0.02 seconds, restarting the scan at the first false one.
        /// Once a full pass finds them all true, it drops pieces and hands control back to play.
        /// </summary>
        IEnumerator skillCheck() {
            var flg = true;
            while (flg) {
                flg = false;
                for (int i = 0; i < 10; i++) {
                    if (!skillendchecker[i]) {
                        flg = true;
                        yield return new WaitForSeconds(0.02f);
                        break;
                    }
                }
            }
            PieceManager.action.DropPiece(0.38f);
            GameManager.SetState(GameState.Playing);
        }

        public void SkillTemplate() {
            // Deletes every non-null cell. The index follows the board layout x * width + y, with
            // y running up to height.
            for (int i = 0; i < width; i++) {
                for (int j = 0; j < height; j++) {
                    if (PieceManager.PieceMap[i * width + j] != null) {
                        deletepiece(PieceManager.PieceMap[i * width + j]);
                    }
                }
            }
        }

        /// <summary>
        /// A null cell logs and triggers a piece drop instead of failing. A rainbow piece picks a
        /// random type from 0 to 5 and deletes every piece of that type, recursing so that chained
        /// rainbows also fire. The rainbow piece itself is removed only if its own Type matches the
        /// drawn value.
        /// </summary>
        private void deletepiece(Piece piece) {
            if (piece == null) {
                Debug.Log("piece was null");
                PieceManager.action.DropPiece(0.38f);
                return;
            }
            if (piece.powerType == PieceManager.PowerType.rainbow) {
                var type = UnityEngine.Random.Range(0, 6);
                for (int i = 0; i < width; i++) {
                    for (int j = 0; j < width; j++) {
                        if (PieceManager.PieceMap[i * width + j] != null && (int)PieceManager.PieceMap[i * width + j].Type == type) {
                            deletepiece(PieceManager.PieceMap[i * width + j]);
                        }
                    }
                }
            } else {
                piece.Destory();
            }
            return;
        }




        /// <summary>
        /// Reacts only on the frame the button goes down. It keeps an existing pointer, and
        /// discards any hit object whose name lacks "Piece". Callers clear pointer first and poll
        /// until it is filled.
        /// </summary>
        private void pieceSelector() {
            if (Input.GetMouseButtonDown(0)) {
                if (pointer == null)
                    pointer = pieceTouchChecker(Input.mousePosition);
                if (pointer != null && !pointer.gameObject.name.Contains("Piece"))
                    pointer = null;
            }


        }

        /// <summary>
        /// Converts the screen position through the main camera and returns the first 2D collider
        /// at that point, or null if there is none.
        /// </summary>
        private GameObject pieceTouchChecker(Vector3 mousePosition) {
            var worldPoint = Camera.main.ScreenToWorldPoint(mousePosition);
            Vector2 touchPos = new Vector2(worldPoint.x, worldPoint.y);

            if (Physics2D.OverlapPoint(touchPos)) {
                return Physics2D.OverlapPoint(touchPos).gameObject;
            }
            return null;
        }

        /// <summary>
        /// Shared by Shoot, Select and skillSwap as the latest tapped piece object. Shoot and
        /// Select save its old value and put it back when they finish.
        /// </summary>
        private GameObject pointer;

        /// <summary>
        /// Waits for one tapped piece, deletes it, restores pointer and marks slot 0 done.
        /// </summary>
        IEnumerator Shoot() {
            var temp = pointer;
            pointer = null;
            pieceSelector();
            while (pointer == null) {
                yield return new WaitForSeconds(0.02f);
                pieceSelector();
            }
            var piece = pointer.GetComponent<Piece>();
            deletepiece(piece);
            pointer = temp;
            skillendchecker[0] = true;
        }


        /// <summary>
        /// In the Random state this deletes a random non-null cell, redrawing until it finds one.
        /// Otherwise it waits for a tap through Shoot.
        /// </summary>
        public void Shooting(SkillState skillstate, int num) {
            // In the non-random state, all num Shoot coroutines start at once and share the single
            // pointer field. Slot 0 is set right after they start, not when their taps arrive. The
            // random branch keeps redrawing until it hits a non-null cell, so it needs at least
            // one piece on the board.
            while (num-- > 0) {
                if (skillstate != SkillState.Random) {
                    StartCoroutine("Shoot");
                } else {
                    int x;
                    int y;
                    do {
                        x = UnityEngine.Random.Range(0, width);
                        y = UnityEngine.Random.Range(0, height);
                    } while (PieceManager.PieceMap[x * width + y] == null);
                    deletepiece(PieceManager.PieceMap[x * width + y]);
                }
            }
            skillendchecker[0] = true;
        }

        /// <summary>
        /// Deletes num randomly drawn non-null cells, recording each hit in point. It loops until
        /// num deletions have happened, and num 0 marks slot 0 done immediately.
        /// </summary>
        public void RandomShoot(int num) {
            var point = new int[num, 2];
            int x, y;
            int count = 0;
            while (count < num) {
                x = UnityEngine.Random.Range(0, width);
                y = UnityEngine.Random.Range(0, height);
                if (count == 0) {
                    if (PieceManager.PieceMap[x * width + y] == null)
                        continue;
                } else {
                    for (int i = 0; i < count; i++) {
                        if (x == point[i, 0] && y == point[i, 1]) {
                            continue;
                        }
                    }
                    if (PieceManager.PieceMap[x * width + y] == null)
                        continue;
                }
                deletepiece(PieceManager.PieceMap[x * width + y]);
                point[count, 0] = x;
                point[count, 1] = y;
                count++;
            }
            skillendchecker[0] = true;
        }

        /// <summary>
        /// Turns num randomly chosen plain pieces (powerType none) into vertical or horizontal
        /// arrows with even odds. Cells already carrying a power are redrawn, so the board needs at
        /// least num plain pieces for the loop to end.
        /// </summary>
        public void MakeArrow(int num) {
            int x = -1;
            int y = -1;
            int count = 0;
            while (count < num) {
                x = UnityEngine.Random.Range(0, width);
                y = UnityEngine.Random.Range(0, height);
                if (PieceManager.PieceMap[x * width + y] == null || PieceManager.PieceMap[x * width + y].powerType != PieceManager.PowerType.none)
                    continue;
                if (UnityEngine.Random.Range(0, 2) == 1) {
                    PieceManager.PieceMap[x * width + y].powerType = PieceManager.PowerType.arrowVertical;
                } else {
                    PieceManager.PieceMap[x * width + y].powerType = PieceManager.PowerType.arrowHorizontal;
                }
                count++;
            }
            skillendchecker[0] = true;
        }

        /// <summary>
        /// Same selection rule as MakeArrow, but each chosen piece becomes an initiatingBomb.
        /// </summary>
        public void MakeBomb(int num) {
            int x = -1;
            int y = -1;
            int count = 0;
            while (count < num) {
                x = UnityEngine.Random.Range(0, width);
                y = UnityEngine.Random.Range(0, height);

                if (PieceManager.PieceMap[x * width + y] == null || PieceManager.PieceMap[x * width + y].powerType != PieceManager.PowerType.none)
                    continue;
                PieceManager.PieceMap[x * width + y].powerType = PieceManager.PowerType.initiatingBomb;

                count++;
            }
            skillendchecker[0] = true;
        }

        /// <summary>
        /// Same selection rule as MakeArrow, but each chosen piece becomes a rainbow.
        /// </summary>
        public void MakeRainbow(int num) {
            int x = -1;
            int y = -1;
            int count = 0;
            while (count < num) {
                x = UnityEngine.Random.Range(0, width);
                y = UnityEngine.Random.Range(0, height);

                if (PieceManager.PieceMap[x * width + y] == null || PieceManager.PieceMap[x * width + y].powerType != PieceManager.PowerType.none)
                    continue;

                PieceManager.PieceMap[x * width + y].powerType = PieceManager.PowerType.rainbow;

                count++;
            }
            skillendchecker[0] = true;
        }
        

        /// <summary>
        /// Recolors every plain piece, spreading the six types by how common they already are, and
        /// never gives two consecutive recolored pieces the same type. After recoloring, it scans
        /// for three-in-a-row runs and repeats the whole pass while one exists.
        /// </summary>
        public void Refresh() {
            var typecount = new int[6] { 0, 0, 0, 0, 0, 0 };
            int max = 0;
            int type = 0;
            int prevtype = -1;
            for (int i = 0; i < 6; i++) {
                typecount[i] = 0;
            }
            for (int i = 0; i < width; i++) {
                for (int j = 0; j < height; j++) {
                    if (PieceManager.PieceMap[i * width + j] == null) continue;
                    else if (PieceManager.PieceMap[i * width + j].powerType != PieceManager.PowerType.none) continue;
                    else typecount[(int)PieceManager.PieceMap[i * width + j].Type]++;
                }
            }

            // Visiting columns in the order (i * count) % 11 - 1 uses the fact that 11 is prime,
            // so i from 1 to 10 yields each of 0 to 9 exactly once. With count 3 the order is 2,
            // 5, 8, 0, 3, 6, 9, 1, 4, 7. Values at or beyond width are skipped.
            int count = UnityEngine.Random.Range(1, 11);

            for (int i = 1; i < 11; i++) {
                int num = (i * count) % 11 - 1;
                if (num >= width) continue;
                for (int j = 0; j < height; j++) {
                    if (PieceManager.PieceMap[num * width + j] == null) continue;
                    else if (PieceManager.PieceMap[num * width + j].powerType != PieceManager.PowerType.none) continue;
                    else {
                        max = 0;
                        // Picks the type with the highest remaining count other than prevtype.
                        // Ties are decided by a coin flip for each later tied type. The chosen
                        // count is then decremented, so the next pick leans toward other types.
                        for (int k = 0; k < 6; k++) {
                            if (k != prevtype && max < typecount[k]) {
                                max = typecount[k];
                                type = k;
                            } else if (k != prevtype && max == typecount[k]) {
                                if (UnityEngine.Random.Range(0, 2) == 0) {
                                    type = typecount[k];
                                    type = k;
                                }
                            }
                        }
                        prevtype = type;
                        typecount[type]--;
                        PieceManager.PieceMap[num * width + j].ChangeState(PieceManager.PieceState.normal, (PieceManager.PieceType)type);
                    }
                }
            }
            int prevtype2 = 0;
            // Walks each row y along x. prevtype2 counts how many times in a row a cell matches
            // its left neighbour, and an empty cell resets it. A value of 2 means three equal
            // types in a row, which triggers a full new Refresh; that recursive call sets slot 0
            // itself.
            for (int i = 0; i < height; i++) {
                for (int j = 1; j < width; j++) {
                    if (PieceManager.PieceMap[(j - 1) * width + i] == null || PieceManager.PieceMap[j * width + i] == null) {
                        prevtype2 = 0;
                        continue;
                    }
                    if (PieceManager.PieceMap[(j - 1) * width + i].Type == PieceManager.PieceMap[j * width + i].Type) {
                        prevtype2++;
                    } else {
                        prevtype2 = 0;
                    }
                    if (prevtype2 > 1) {
                        Refresh();
                        return;
                    }
                }
            }
            skillendchecker[0] = true;
        }

        /// <summary>
        /// Does nothing to the board; it only lets skillCheck finish.
        /// </summary>
        public void Restore() {
            skillendchecker[0] = true;
        }

        /// <summary>
        /// Collects num tapped cells, using -1 in column 0 of position to mark a slot not yet
        /// filled. Tapping a cell already chosen clears both picks. The outer while repeats until
        /// no slot is -1. Each shape is then started with its index i as its completion slot, and
        /// pointer is restored.
        /// </summary>
        IEnumerator Select(string s, int num, int power) {
            GameObject temp;
            temp = pointer;
            var flg = true;
            int[,] position = new int[num, 2];
            for (int i = 0; i < num; i++) {
                position[i, 0] = -1;
            }
            while (true) {
                for (int i = 0; i < num; i++) {
                    if (position[i, 0] != -1) continue;
                    pointer = null;
                    pieceSelector();
                    while (pointer == null) {
                        yield return new WaitForSeconds(0.01f);
                        pieceSelector();
                    }
                    position[i, 0] = (int)pointer.GetComponent<Piece>().Position.x;
                    position[i, 1] = (int)pointer.GetComponent<Piece>().Position.y;
                    for (int j = 0; j < i; j++) {
                        if (position[j, 0] == position[i, 0] && position[j, 1] == position[i, 1]) {
                            position[j, 0] = -1;
                            position[i, 0] = -1;
                        }
                    }
                    // The shape name decides what counts as a clash with an earlier pick: Colum
                    // compares columns, Row compares rows, and other shapes compare both
                    // coordinates.
                    switch (s) {
                        case ("Colum"):
                            for (int j = 0; j < i; j++) {
                                if (position[j, 0] == position[i, 0]) {
                                    i--;
                                    break;
                                }
                            }
                            break;
                        case ("Row"):
                            for (int j = 0; j < i; j++) {
                                if (position[j, 1] == position[i, 1]) {
                                    i--;
                                    break;
                                }
                            }
                            break;
                        default:
                            for (int j = 0; j < i; j++) {
                                if (position[j, 0] == position[i, 0] && position[j, 1] == position[i, 1]) {
                                    i--;
                                    break;
                                }
                            }
                            break;
                    }
                    yield return new WaitForSeconds(0.02f);
                }
                for (int i = 0; i < num; i++) {
                    if (position[i, 0] == -1) flg = false;
                }
                if (flg) break;
                flg = true;
            }
            //ここまではすべてのskillで共通
            for (int i = 0; i < num; i++) {
                switch (s) {
                    case ("Block"):
                        StartCoroutine(deleteBlock(position[i, 0], position[i, 1], i, power));
                        break;
                    case ("Colum"):
                        StartCoroutine(deleteColum(position[i, 0], position[i, 1], i, power));
                        break;
                    case ("Row"):
                        StartCoroutine(deleteRow(position[i, 0], position[i, 1], i, power));
                        break;
                    case ("Circle"):
                        deleteCircle(position[i, 0], position[i, 1], i, power);
                        break;
                    case ("Circumference"):
                        deleteCircumference(position[i, 0], position[i, 1], i, power);
                        break;
                    case ("V"):
                        StartCoroutine(deleteV(position[i, 0], position[i, 1], i));
                        break;
                    case ("X"):
                        StartCoroutine(deleteX(position[i, 0], position[i, 1], i));
                        break;
                    case ("Cross"):
                        StartCoroutine(deleteCross(position[i, 0], position[i, 1], i, power));
                        break;
                    case ("Heart"):
                        StartCoroutine(deleteHeart(position[i, 0], position[i, 1], i));
                        break;
                    default:
                        Debug.Log("skill didn't called");
                        break;
                }
            }
            pointer = temp;
        }

        /// <summary>
        /// Draws num points so that no two share a column or a row. A clash redraws the same index,
        /// so num larger than width or height would never finish.
        /// </summary>
        private void randomselect(int[,] point, int num) {
            for (int i = 0; i < num; i++) {
                point[i, 0] = UnityEngine.Random.Range(0, width);
                point[i, 1] = UnityEngine.Random.Range(0, height);
                for (int j = 0; j < i; j++) {
                    if (point[j, 0] == point[i, 0] || point[j, 1] == point[i, 1]) {
                        i--;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rows are drawn from the lower half only (y below height / 2). A point is rejected if it
        /// lies on either diagonal through an earlier point, which is checked by equal coordinate
        /// differences or equal sums.
        /// </summary>
        private void randomselectX(int[,] point, int num) {
            for (int i = 0; i < num; i++) {
                point[i, 0] = UnityEngine.Random.Range(0, width);
                point[i, 1] = UnityEngine.Random.Range(0, height / 2);
                for (int j = 0; j < i; j++) {
                    if ((point[j, 0] - point[i, 0]) == (point[j, 1] - point[i, 1]) || (point[j, 0] + point[j, 1]) == (point[i, 0] + point[i, 1])) {
                        i--;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same diagonal rule as randomselectX. Random.Range excludes its upper bound, so
        /// x falls in 2 to width - 3 and y in 2 to height - 3.
        /// </summary>
        private void randomselectV(int[,] point, int num) {
            for (int i = 0; i < num; i++) {
                point[i, 0] = UnityEngine.Random.Range(2, width - 2);
                point[i, 1] = UnityEngine.Random.Range(2, height - 2);
                for (int j = 0; j < i; j++) {
                    if ((point[j, 0] - point[i, 0]) == (point[j, 1] - point[i, 1]) || (point[j, 0] + point[j, 1]) == (point[i, 0] + point[i, 1])) {
                        i--;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Slot 0 was already cleared by Starter, so only slots 1 to num - 1 are cleared here. Each
        /// square then reports to its own index.
        /// </summary>
        public void DeleteBlock(SkillState skillstate, int num, int power) {
            for (int i = 1; i < num; i++)
                skillendchecker[i] = false;
            if (skillstate == SkillState.Random) {
                var point = new int[num, 2];
                randomselect(point, num);
                for (int i = 0; i < num; i++) {
                    StartCoroutine(deleteBlock(point[i, 0], point[i, 1], i, power));
                }
            } else {
                StartCoroutine(Select("Block", num, power));
            }
        }

        /// <summary>
        /// Grows a square around (x, y) one ring per 0.06 seconds. Step i covers the (2i + 1) by
        /// (2i + 1) block, so length 3 covers 1x1, then 3x3, then 5x5, and cells off the board are
        /// skipped. Earlier rings are deleted again on each step.
        /// </summary>
        IEnumerator deleteBlock(int x, int y, int num, int length) {
            for (int i = 0; i < length; i++) {
                for (int j = x - i; j <= x + i; j++) {
                    for (int k = y - i; k <= y + i; k++) {
                        if (j >= 0 && j < width && k >= 0 && k < height) {
                            deletepiece(PieceManager.PieceMap[j * width + k]);
                        }
                    }
                }
                yield return new WaitForSeconds(0.06f);
            }
            skillendchecker[num] = true;
        }

        public void DeleteColum(SkillState skillstate, int num, int power) {
            for (int i = 1; i < num; i++)
                skillendchecker[i] = false;
            if (skillstate == SkillState.Random) {
                var point = new int[num, 2];
                randomselect(point, num);
                for (int i = 0; i < num; i++) {
                    // Random use passes y = 0 and takes only the column from each point.
                    StartCoroutine(deleteColum(point[i, 0], 0, i, power));
                }
            } else {
                StartCoroutine(Select("Colum", num, power));
            }
        }
        /// <summary>
        /// Starts with i = width - 1 and counts down, so deletion runs from the two far ends of the
        /// column in toward y. Offsets where both ends are still off the board are skipped without a
        /// wait. Random use passes y = 0.
        /// </summary>
        IEnumerator deleteColum(int colum, int y, int num, int power) {
            for (int i = width - 1; i > -1; i--) {
                if (y - i >= 0)
                    deletepiece(PieceManager.PieceMap[colum * width + (y - i)]);
                if (y + i < height)
                    deletepiece(PieceManager.PieceMap[colum * width + (y + i)]);
                if (y - i < 0 && y + i >= height) continue;
                yield return new WaitForSeconds(0.06f);
            }
            skillendchecker[num] = true;
        }

        public void DeleteRow(SkillState skillstate, int num, int power) {
            for (int i = 1; i < num; i++)
                skillendchecker[i] = false;
            if (skillstate == SkillState.Random) {
                var point = new int[num, 2];
                randomselect(point, num);
                for (int i = 0; i < num; i++) {
                    // Random use passes x = 0, so the row sweeps from the left edge to the right.
                    StartCoroutine(deleteRow(0, point[i, 1], i, power));
                }
            } else {
                StartCoroutine(Select("Row", num, power));
            }
        }
        /// <summary>
        /// Deletes outward from x in both directions, one step per 0.06 seconds. It stops once both
        /// ends are past the board edges. At step 0 the start cell is deleted twice.
        /// </summary>
        IEnumerator deleteRow(int x, int row, int num, int power) {
            for (int i = 0; i < width; i++) {
                if (x + i < width)
                    deletepiece(PieceManager.PieceMap[(x + i) * width + row]);
                if (x - i >= 0)
                    deletepiece(PieceManager.PieceMap[(x - i) * width + row]);
                if (x - i < 0 && x + i >= width) break;
                yield return new WaitForSeconds(0.06f);
            }
            skillendchecker[num] = true;
        }

        public void DeleteCircle(SkillState skillstate, int num, int power) {
            // Unlike the other shape starters, this clears slot 0 as well, and deleteCircle sets
            // each slot back synchronously.
            for (int i = 0; i < num; i++)
                skillendchecker[i] = false;
            if (skillstate == SkillState.Random) {
                var point = new int[num, 2];
                randomselect(point, num);
                for (int i = 0; i < num; i++) {
                    deleteCircle(point[i, 0], point[i, 1], i, power);
                }
            } else {
                StartCoroutine(Select("Circle", num, power));
            }
        }
        /// <summary>
        /// Compares the squared distance with power * 1.5 directly. For power 3 the bound is 4.5,
        /// which covers 13 cells: the centre, the 8 neighbours, and the cells two steps straight
        /// away (squared distance 4). A cell at (2, 1) has squared distance 5 and is left.
        /// </summary>
        private void deleteCircle(int x, int y, int num, int power) {
            var r = power * 1.5f;
            for (int j = 0; j < width; j++) {
                for (int k = 0; k < height; k++) {
                    if ((j - x) * (j - x) + (k - y) * (k - y) <= r) {
                        deletepiece(PieceManager.PieceMap[j * width + k]);
                    }
                }
            }
            skillendchecker[num] = true;
        }

        public void DeleteCircumference(SkillState skillstate, int num, int power) {
            for (int i = 1; i < num; i++)
                skillendchecker[i] = false;
            if (skillstate == SkillState.Random) {
                var point = new int[num, 2];
                randomselect(point, num);
                for (int i = 0; i < num; i++) {
                    deleteCircumference(point[i, 0], point[i, 1], i, power);
                }
            } else {
                StartCoroutine(Select("Circumference", num, power));
            }
        }

        /// <summary>
        /// Deletes cells whose squared distance from (x, y) lies between 3.6 and 5. That gives a
        /// ring of 12 cells: four at squared distance 4 and eight knight-move cells at squared
        /// distance 5.
        /// </summary>
        private void deleteCircumference(int x, int y, int num, int power) {
            int r = 5;
            for (int j = 0; j < width; j++) {
                for (int k = 0; k < height; k++) {
                    if ((j - x) * (j - x) + (k - y) * (k - y) <= r && (j - x) * (j - x) + (k - y) * (k - y) >= r - 1.4) {
                        deletepiece(PieceManager.PieceMap[j * width + k]);
                    }
                }
            }
            skillendchecker[num] = true;
        }

        public void DeleteV(SkillState skillstate, int num) {
            for (int i = 1; i < num; i++)
                skillendchecker[i] = false;
            if (skillstate == SkillState.Random) {
                var point = new int[num, 2];
                randomselect(point, num);
                for (int i = 0; i < num; i++) {
                    StartCoroutine(deleteV(point[i, 0], point[i, 1], i));
                }
            } else {
                StartCoroutine(Select("V", num, 0));
            }
        }
        /// <summary>
        /// Grows two diagonal arms up-left and up-right from (x, y), one step per 0.06 seconds. It
        /// stops when the arms pass the top edge or both sides.
        /// </summary>
        IEnumerator deleteV(int x, int y, int num) {
            for (int i = 0; i < width; i++) {
                if (x - i >= 0 && y + i < height) {
                    deletepiece(PieceManager.PieceMap[(x - i) * width + (y + i)]);
                }
                if (x + i < width && y + i < height) {
                    deletepiece(PieceManager.PieceMap[(x + i) * width + (y + i)]);
                }
                if (x - i < 0 && x + i >= width || y + i >= height) {
                    break;
                }
                yield return new WaitForSeconds(0.06f);
            }
            skillendchecker[num] = true;
        }

        public void DeleteX(SkillState skillstate, int num) {
            for (int i = 1; i < num; i++)
                skillendchecker[i] = false;
            if (skillstate == SkillState.Random) {
                var point = new int[num, 2];
                randomselectX(point, num);
                for (int i = 0; i < num; i++) {
                    StartCoroutine(deleteX(point[i, 0], point[i, 1], i));
                }
            } else {
                StartCoroutine(Select("X", num, 0));
            }
        }
        /// <summary>
        /// Grows four diagonal arms from (x, y), one step per 0.06 seconds, skipping cells that
        /// fall outside the board.
        /// </summary>
        IEnumerator deleteX(int x, int y, int num) {
            for (int i = 0; i < width; i++) {
                if (x - i >= 0 && y - i >= 0) {
                    deletepiece(PieceManager.PieceMap[(x - i) * width + (y - i)]);
                }
                if (x + i < width && y - i >= 0) {
                    deletepiece(PieceManager.PieceMap[(x + i) * width + (y - i)]);
                }
                if (x - i >= 0 && y + i < height) {
                    deletepiece(PieceManager.PieceMap[(x - i) * width + (y + i)]);
                }
                if (x + i < width && y + i < height) {
                    deletepiece(PieceManager.PieceMap[(x + i) * width + (y + i)]);
                }
                if (x - i < 0 && x + i >= width || y - i < 0 && y + i > height) {
                    break;
                }
                yield return new WaitForSeconds(0.06f);
            }
            skillendchecker[num] = true;
        }

        public void DeleteCross(SkillState skillstate, int num, int power) {
            for (int i = 1; i < num; i++)
                skillendchecker[i] = false;
            if (skillstate == SkillState.Random) {
                var point = new int[num, 2];
                randomselect(point, num);
                for (int i = 0; i < num; i++) {
                    StartCoroutine(deleteCross(point[i, 0], point[i, 1], i, power));
                }
            } else {
                StartCoroutine(Select("Cross", num, power));
            }
        }
        /// <summary>
        /// Grows four straight arms from (x, y) along the row and the column, one step per 0.06
        /// seconds, for up to width steps.
        /// </summary>
        IEnumerator deleteCross(int x, int y, int num, int power) {
            for (int i = 0; i < width; i++) {
                if (x - i >= 0) {
                    deletepiece(PieceManager.PieceMap[(x - i) * width + y]);
                }
                if (x + i < width) {
                    deletepiece(PieceManager.PieceMap[(x + i) * width + y]);
                }
                if (y - i >= 0) {
                    deletepiece(PieceManager.PieceMap[x * width + (y - i)]);
                }
                if (y + i < height) {
                    deletepiece(PieceManager.PieceMap[x * width + (y + i)]);
                }
                if (x - i < 0 && x + i >= width && y - i < 0 && y + i > height) {
                    break;
                }
                yield return new WaitForSeconds(0.06f);
            }
            skillendchecker[num] = true;
        }

        public void DeleteHeart(SkillState skillstate, int num) {
            for (int i = 1; i < num; i++)
                skillendchecker[i] = false;
            if (skillstate == SkillState.Random) {
                var point = new int[num, 2];
                randomselect(point, num);
                for (int i = 0; i < num; i++) {
                    StartCoroutine(deleteHeart(point[i, 0], point[i, 1], i));
                }
            } else if (skillstate == SkillState.Any) {
                StartCoroutine(Select("Heart", num, 0));
            } else {
                StartCoroutine(deleteHeart(4, 3, 0));
                for (int i = 1; i < num; i++)
                    skillendchecker[i] = true;
            }
        }

        /// <summary>
        /// Draws the heart in two beats 0.1 seconds apart. The first beat clears the centre and the
        /// two cells diagonally above it; the second clears the surrounding outline. This routine
        /// calls DropPiece itself before marking its slot.
        /// </summary>
        IEnumerator deleteHeart(int x, int y, int num) {
            if (x + 1 < width && y + 1 < height) deletepiece(PieceManager.PieceMap[(x + 1) * width + y + 1]);
            if (x - 1 >= 0 && y + 1 < height) deletepiece(PieceManager.PieceMap[(x - 1) * width + y + 1]);
            deletepiece(PieceManager.PieceMap[x * width + y]);
            yield return new WaitForSeconds(0.1f);

            if (x - 2 > 0 && y + 1 < height) deletepiece(PieceManager.PieceMap[(x - 2) * width + y + 1]);
            if (x - 1 > 0 && y + 2 < height) deletepiece(PieceManager.PieceMap[(x - 1) * width + y + 2]);
            if (x - 1 > 0) deletepiece(PieceManager.PieceMap[(x - 1) * width + y]);
            if (y + 1 < height) deletepiece(PieceManager.PieceMap[x * width + y + 1]);
            if (y - 1 > 0) deletepiece(PieceManager.PieceMap[x * width + y - 1]);
            if (x + 1 < width && y + 2 < height) deletepiece(PieceManager.PieceMap[(x + 1) * width + y + 2]);
            if (x + 1 < width) deletepiece(PieceManager.PieceMap[(x + 1) * width + y]);
            if (x + 2 < width && y + 1 < height) deletepiece(PieceManager.PieceMap[(x + 2) * width + y + 1]);
            PieceManager.action.DropPiece(0.38f);
            skillendchecker[num] = true;
        }

        /// <summary>
        /// Starter passes skillpower here, so the player traces a path of that many cells, 3 by
        /// default.
        /// </summary>
        private void DeleteAsDrawn(int num) {
            StartCoroutine(deleteAsDrawn(num));
        }

        /// <summary>
        /// Records a dragged path of distinct cells in a local array that shadows the pointer
        /// field. Releasing the button restarts the count. Dragging back onto an earlier cell cuts
        /// the path back to that cell. Once num cells are recorded, they are deleted in path order
        /// 0.02 seconds apart.
        /// </summary>
        IEnumerator deleteAsDrawn(int num) {
            int count = 0;
            int[,] pointer = new int[num, 2];
            GameObject pointer2 = null;
            while (true) {
                if (Input.GetMouseButtonUp(0)) {
                    count = 0;
                    yield return new WaitForSeconds(0.01f);
                }
                else if (Input.GetMouseButtonDown(0)) {
                    pointer2 = pieceTouchChecker(Input.mousePosition);
                    if (pointer2 == null) {
                        yield return new WaitForSeconds(0.01f);
                        continue;
                    }
                    if (!pointer2.gameObject.name.Contains("Piece")) {
                        pointer2 = null;
                        yield return new WaitForSeconds(0.01f);
                        continue;
                    }
                    pointer[0, 0] = (int)pointer2.GetComponent<Piece>().Position.x;
                    pointer[0, 1] = (int)pointer2.GetComponent<Piece>().Position.y;
                    count++;
                    yield return new WaitForSeconds(0.01f);
                }
                else if (Input.GetMouseButton(0)) {
                    pointer2 = pieceTouchChecker(Input.mousePosition);
                    if (pointer2 == null) {
                        yield return new WaitForSeconds(0.01f);
                        continue;
                    }
                    if (!pointer2.gameObject.name.Contains("Piece")) {
                        pointer2 = null;
                        yield return new WaitForSeconds(0.01f);
                        continue;
                    }
                    // Staying on the last recorded cell adds nothing.
                    if (count > 0) {
                        if ((int)pointer2.GetComponent<Piece>().Position.x == pointer[count - 1, 0] && (int)pointer2.GetComponent<Piece>().Position.y == pointer[count - 1, 1]) {
                            yield return new WaitForSeconds(0.01f);
                            continue;
                        }
                    }
                    for (int i = 0; i < count - 1; i++) {
                        if ((int)pointer2.GetComponent<Piece>().Position.x == pointer[i, 0] && (int)pointer2.GetComponent<Piece>().Position.y == pointer[i, 1]) {
                            for (int j = i + 1; j < count - 1; j++) {
                                pointer[j, 0] = -1;
                            }
                            count = i;
                            yield return new WaitForSeconds(0.01f);
                            break;
                        }
                    }
                    pointer[count, 0] = (int)pointer2.GetComponent<Piece>().Position.x;
                    pointer[count, 1] = (int)pointer2.GetComponent<Piece>().Position.y;
                    ++count;
                    if (count == num) {
                        break;
                    }
                    yield return new WaitForSeconds(0.01f);
                }
                else {
                    yield return new WaitForSeconds(0.01f);
                }
            }
            for (int i = 0; i < num; i++) {
                deletepiece(PieceManager.PieceMap[pointer[i, 0] * width + pointer[i, 1]]);
                yield return new WaitForSeconds(0.02f);
            }
            skillendchecker[0] = true;
        }

        //以下リベンジスキル
        private void Present(int power) {
            StartCoroutine(present(power));
        }
        /// <summary>
        /// For each unit of power, grants one bomb, arrow or rainbow with equal odds. Each Make
        /// call also sets slot 0, and it is set again at the end.
        /// </summary>
        IEnumerator present(int power) {
            for (int i = 0; i < power; i++) {
                switch (UnityEngine.Random.Range(0, 3)) {
                    case (0):
                        MakeBomb(1);
                        break;
                    case (1):
                        MakeArrow(1);
                        break;
                    case (2):
                        MakeRainbow(1);
                        break;
                }
                // Yielding a float in a Unity coroutine waits one frame, not 0.01 seconds.
                yield return 0.01f;
            }
            skillendchecker[0] = true;
        }

        private void Cracker(int power) {
            StartCoroutine(cracker(power));
        }

        /// <summary>
        /// Picks power distinct plain pieces. A piece already turned into a bomb no longer has
        /// powerType none, so it cannot be picked twice. The pieces are shown as bombs, then
        /// deleted together after 0.1 seconds.
        /// </summary>
        IEnumerator cracker(int power) {
            Piece[] piece = new Piece[power];
            for (int i = 0; i < power; i++) {
                piece[i] = PieceManager.PieceMap[UnityEngine.Random.Range(0, width) * width + UnityEngine.Random.Range(0, height)];
                if (piece[i] == null) {
                    i--;
                    continue;
                }
                if (piece[i].powerType != PieceManager.PowerType.none) {
                    i--;
                    continue;
                }
                piece[i].powerType = PieceManager.PowerType.initiatingBomb;
                piece[i].ChangeState(PieceManager.PieceState.bomb, piece[i].Type, 1);
            }

            yield return new WaitForSeconds(0.1f);
            for (int i = 0; i < power; i++) {
                deletepiece(piece[i]);
            }
            skillendchecker[0] = true;
        }

        private void Machinegan(int num, int power) {
            StartCoroutine(machinegan(num, power));
        }
        /// <summary>
        /// Counts presses over num * 10 polls spaced at least 0.01 seconds apart; only presses that
        /// land on a polled frame are counted. It then fires that many random shots, and
        /// RandomShoot sets slot 0.
        /// </summary>
        IEnumerator machinegan(int num, int power) {
            int count = 0;
            num *= 10;
            while (num-- > 0) {
                if (Input.GetMouseButtonDown(0)) {
                    ++count;
                }
                yield return new WaitForSeconds(0.01f);
            }
            RandomShoot(count);
        }

        private void SkillSwap() {
            StartCoroutine(skillSwap());
        }

        /// <summary>
        /// Waits for two taps on different pieces, restarting if the same piece is tapped twice,
        /// and then exchanges their power types.
        /// </summary>
        IEnumerator skillSwap() {
            GameObject temp;
            temp = pointer;
            pointer = null;
            GameObject pointer2 = null;
            while (true) {
                pieceSelector();
                while (pointer == null) {
                    yield return new WaitForSeconds(0.01f);
                    pieceSelector();
                }
                pointer2 = pointer;
                pointer = null;
                // Waits 0.1 seconds after the first pick before reading the second tap.
                yield return new WaitForSeconds(0.1f);

                pieceSelector();
                while (pointer == null) {
                    yield return new WaitForSeconds(0.01f);
                    pieceSelector();
                }
                if (pointer != pointer2)
                    break;
                pointer = null;
                pointer2 = null;
            }

            var p1 = pointer.GetComponent<Piece>();
            var p2 = pointer2.GetComponent<Piece>();
            SwapPiece(p1, p2);



            skillendchecker[0] = true;
        }

        /// <summary>
        /// Only powerType is exchanged; each piece keeps its own Type and cell.
        /// </summary>
        void SwapPiece(Piece piece1, Piece piece2) {
            PieceManager.PowerType prevPowertype = piece1.powerType;
            piece1.powerType = piece2.powerType;
            piece2.powerType = prevPowertype;
        }







        public void Action() {

        }

    }


}
