/*
 * A panel that shows a card's icon and skill details, filled in one of two ways. Init shows the
 * card icon plus either the leader skill (text slot 1) or the sub skill (text slot 0).
 * InitCharaChangeSkill shows the icon, name, level and both skills through SkillDetail children.
 * Delete resets and clears every image and skill child.
 */
using api;
using multi;
using UnityEngine;
using UnityEngine.UI;

namespace TeamSelect
{
    public class CharaDetail : UIImage
    {
        /// <summary>
        /// Names the uiObj slots the code indexes by number: 0 is the card image, 1 the sub skill
        /// icon and 2 the leader skill icon.
        /// </summary>
        private enum UIobjType
        {
            chara = 0,
            icon = 1,
            leaderIcon = 2
        }

        [SerializeField]
        UIImage[] uiObj;
        [SerializeField]
        Text charName;
        [SerializeField]
        Text[] level;
        [SerializeField]
        Text[] skillName;
        [SerializeField]
        Text[] explanation;
        [SerializeField]
        SkillDetail[] skill;

        protected override void Awake()
        {
            base.Awake();
        }

        public void Init(PartyListAPI.CardList card, bool isLeader = false)
        {
            uiObj[0].GetImage($"{card.systemName}_icons", FileMoveWatcher.FileType.CardIcons);
            if (isLeader)
            {
                // A null or empty icon counts as having no leader skill. Slot 1 then shows
                // placeholder text, level and explanation are blanked, and no leader icon is
                // loaded.
                if (string.IsNullOrEmpty(card.leaderSkill.icon))
                {
                    skillName[1].text = "リーダースキルなし";
                    level[1].text = string.Empty;
                    explanation[1].text = string.Empty;
                }
                else
                {
                    uiObj[2].GetImage(card.leaderSkill.icon, FileMoveWatcher.FileType.SkillIcon);
                    skillName[1].text = card.leaderSkill.name;
                    level[1].text = card.leaderSkill.level.ToString();
                    explanation[1].text = card.leaderSkill.desc;
                }
            }
            else
            {
                Debug.Log($"SubSkill icon : {card.subSkill.icon}");
                uiObj[1].GetImage(card.subSkill.icon, FileMoveWatcher.FileType.SkillIcon);
                skillName[0].text = card.subSkill.name;
                level[0].text = card.subSkill.level.ToString();
                explanation[0].text = card.subSkill.desc;
            }
        }

        public void InitCharaChangeSkill(PartyListAPI.CardList card)
        {
            uiObj[0].GetImage($"{card.systemName}_icons", FileMoveWatcher.FileType.CardIcons);
            // The name field is optional. Unity's null check lets panels without a charName skip
            // it.
            if (charName)
            {
                charName.text = card.name;
            }
            level[0].text = card.level.ToString();
            // SkillDetail 0 shows the leader skill and 1 shows the sub skill.
            skill[0].Init(card.leaderSkill, false);
            skill[1].Init(card.subSkill, false);
        }

        public override void Delete()
        {
            for (var i = 0; i < uiObj.Length; i++)
            {
                // Each child gets Permeation(true) before its Delete call, and skill children are
                // handled after the images.
                uiObj[i].Permeation(true);
                uiObj[i].Delete();
            }
            for (var i = 0; i < skill.Length; i++)
            {
                skill[i].Permeation(true);
                skill[i].Delete();
            }
        }
    }
}
