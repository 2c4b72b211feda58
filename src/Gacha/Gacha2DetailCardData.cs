/*
 * Fills a card detail panel from a Card. Texts and two fill gauges are set at once, while each
 * skill icon comes from the local cache or a download in a coroutine that finishes later. The sub
 * skill is always shown. The leader skill block is hidden and blanked when the card has none and
 * turned back on otherwise, which matters because setCard can run again for another card. Skill
 * groups one icon and four texts, so the sub and leader blocks are wired the same way in the
 * inspector.
 */
using DataManager;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using torretroLib;
using multi;

namespace Gacha
{
    [System.Serializable]
    public class Skill
    {
        public Image Image;
        public Text Name;
        public Text Level;
        public Text Desc;
        public Text PowerLevel;
    }

    /// <summary>
    /// ガチャの詳細を出力するためのデータをまとめたクラス
    /// </summary>
    [System.Serializable]
    public class Gacha2DetailCardData : MonoBehaviour
    {
        public Gacha2DetailMenuCtrl detailCtrl;

        /// <summary>
        /// キャラクター名のText
        /// </summary>
        [SerializeField]
        private Text characterName;

        /// <summary>
        /// 所持数のText
        /// </summary>
        [SerializeField]
        private Text stockNum;

        /// <summary>
        /// キャラクターのレベルのText
        /// </summary>
        [SerializeField]
        private Text levelNum;

        /// <summary>
        /// キャラクターの最大レベルのText
        /// </summary>
        [SerializeField]
        private Text maxLevelNum;

        /// <summary>
        /// ゲージのText
        /// </summary>
        [SerializeField]
        private Text gaugeNum;

        /// <summary>
        /// ゲージのImage
        /// </summary>
        [SerializeField]
        private Image gaugeImage;

        /// <summary>
        /// 絆ゲージのImage
        /// </summary>
        [SerializeField]
        private Image kizunaGaugeImage;

        /// <summary>
        /// サブスキル
        /// </summary>
        [SerializeField]
        private Skill subSkill = new Skill();

        /// <summary>
        /// リーダースキル
        /// </summary>
        [SerializeField]
        private Skill leaderSkill = new Skill();

        /// <summary>
        /// カード情報を受け取って、表示を書き換える
        /// </summary>
        /// <param name="card">Card.</param>
        public void setCard(Card card)
        {
            characterName.text = card.Name;
            // Shows owned copies as OverLapCount + 1, so a card with OverLapCount 2 shows "3".
            stockNum.text = (card.OverLapCount + 1).ToString();
            levelNum.text = card.Level.ToString();
            maxLevelNum.text = card.LevelMax.ToString();
            // Experience is shown as "current/next" with a matching fill; ExpStart 30 and ExpNext
            // 120 give "30/120" and a fill of 0.25.
            gaugeNum.text = card.ExpStart + "/" + card.ExpNext;
            gaugeImage.fillAmount = (float)card.ExpStart / (float)card.ExpNext;
            // The bond gauge fills by level progress; level 40 of a 80 maximum gives 0.5.
            kizunaGaugeImage.fillAmount = (float)card.Level / (float)card.LevelMax;
            
            // subSkill
            StartCoroutine(setSkillIconResource(subSkill, card.SubSkill.icon));
            // The icon coroutine runs on its own, so these texts are set before the icon arrives.
            subSkill.Name.text = card.SubSkill.Name;
            subSkill.Level.text = card.SubSkill.Level.ToString();

            subSkill.Desc.text = card.SubSkill.Desc;
            // double か整数かで分ける
            if (card.SubSkill.type == 2)
            {
                // Type 2 values get a "%" suffix; every other type, including unknown ones, gets
                // "k".
                subSkill.PowerLevel.text = card.SubSkill.Value.ToString() + "%";
            }
            else
            {
                subSkill.PowerLevel.text = card.SubSkill.Value.ToString() + "k";
            }

            // LeaderSkillがnullかどうか
            if (card.LeaderSkill == null)
            {
                // Deactivating the icon and clearing its sprite keeps an earlier card's leader
                // icon from showing.
                leaderSkill.Image.gameObject.SetActive(false);
                leaderSkill.Image.sprite = null;
                leaderSkill.Name.text = "リーダースキルなし";
                leaderSkill.Level.text = string.Empty;
                leaderSkill.Desc.text = string.Empty;
                leaderSkill.PowerLevel.text = string.Empty;
            }
            else
            {
                // Turned back on here because an earlier card without a leader skill may have
                // hidden it.
                leaderSkill.Image.gameObject.SetActive(true);
                StartCoroutine(setSkillIconResource(leaderSkill, card.LeaderSkill.icon));
                leaderSkill.Name.text = card.LeaderSkill.Name;
                leaderSkill.Level.text = card.LeaderSkill.Level.ToString();

                leaderSkill.Desc.text = card.LeaderSkill.Desc;
                
                // double か整数かで分ける
                if (card.LeaderSkill.type == 2)
                {
                    leaderSkill.PowerLevel.text = card.LeaderSkill.Value.ToString() + "%";
                }
                else
                {
                    leaderSkill.PowerLevel.text = card.LeaderSkill.Value.ToString() + "k";
                }
            }
        }

        /// <summary>
        /// スキルアイコンのリソースをセットする
        /// </summary>
        /// <param name="skill">スキル</param>
        /// <param name="iconName">アイコン名</param>
        private IEnumerator setSkillIconResource(Skill skill, string iconName)
        {
            // Uses the cached PNG when present; otherwise it waits for the download and takes the
            // coroutine's last yielded value as the sprite, which ends up null if that value is
            // not a Sprite.
            if (DLManager.CacheFileCheck(iconName))
            {
                skill.Image.sprite = DLManager.LoadCache(iconName, ".png");
            }
            else
            {
                var co = DLManager.Instance.WWWSpriteDL(iconName, FileMoveWatcher.FileType.none, ".png");
                yield return StartCoroutine(co);
                skill.Image.sprite = co.Current as Sprite;
            }
        }
    }
}
