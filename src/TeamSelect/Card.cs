/*
 * Abstract base for card images in team selection. It holds card, character, level, rarity, date
 * and favorite values behind read-only properties, and it declares Init overloads that subclasses
 * override to fill them from an ID, a party member or a TeamCardInfo.
 */
using multi;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TeamSelect
{
    public abstract class Card : UIImage
    {
        [SerializeField]
        protected UIImage[] uiImage;
        [SerializeField]
        protected Text level;
        [SerializeField]
        protected Sprite loadImg;

        protected int cardID;
        protected int charaID;
        protected int kizunalevel;
        protected int rarity;
        protected long dateTime;
        protected int favorite;

        /// <summary>
        /// Callback signature for card presses, passing whether the press is a hold together with
        /// the card's ID.
        /// </summary>
        public delegate void ClickEvent(bool isHoldingDown, int cardID);

        public ScreenManager.Type curType = ScreenManager.Type.member;

        public int CardID { get => cardID; private set => cardID = value; }
        public int CharaID { get => charaID; private set => charaID = value; }
        public int Level { get => kizunalevel; private set => kizunalevel = value; }
        public int Rarity { get => rarity; private set => rarity = value; }
        public long DateTime { get => dateTime; private set => dateTime = value; }
        public int Favorite { get => favorite; private set => favorite = value; }

        protected override void Awake()
        {
            base.Awake();
        }

        protected Card()
        {
        }

        /// <summary>
        /// The base overloads change nothing and just return this so calls can chain. Subclasses
        /// supply the real setup.
        /// </summary>
        public virtual Card Init(int id, bool setResouce = true)
        {
            return this;
        }

        public virtual Card Init(api.PartyListAPI.Member member, int id)
        {
            return this;
        }

        public virtual Card Init(TeamCardInfo card)
        {
            return this;
        }

        public virtual void SkillNameDisp(int flag)
        {

        }
    }
}
