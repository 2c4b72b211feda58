/*
 * A team member card. It copies a card's data from TeamListAPIManager into the base Card fields
 * and shows its level and sub-skill text. It also switches between the name image and the skill
 * text, toggles the favourite frames and loads its large icon and name images on request. uiImage
 * holds the name image at index 0 and the two favourite frames at 1 and 2. CardAllBtnInit turns a
 * press into either a click on release or a long press after 40 frames, and reports both through
 * one callback with the card id.
 */
using api;
using torretroLib;
using multi;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TeamSelect
{
	public class MemberCard : Card
	{
		private enum UIImageType : int
		{
			cardName,
			favorite_of,
			favorite_on
		}

		[SerializeField]
		private Button button;

		[SerializeField]
		private Text detail;

		private string cacheDetail;

		/// <summary>
		/// Holds the last flag passed to SkillNameDisp. setCardInfo and GetImageIcon read it so
		/// that a reload keeps the current name/skill display.
		/// </summary>
		private int isSlkillFlag;

		private bool isholdingDown;

		public int MemberCardID
		{
			get;
			set;
		}

		protected override void Awake()
		{
			base.Awake();
			this.button = base.GetComponent<Button>();
		}

		/// <summary>
		/// Fetches the Button when an Init method runs before Awake has set it.
		/// </summary>
		protected void checkComponent()
		{
			if (null == this.button)
			{
				this.button = base.GetComponent<Button>();
			}
		}

		public MemberCard InitMemberCard(int id, bool setResouce = true)
		{
			this.checkComponent();
			this.MemberCardID = id;
			PartyListAPI.CardList card = SingletonMonoBehaviour<TeamListAPIManager>.Instance.Card(id);
			this.setCardInfo(card, setResouce);
			return this;
		}

		public override Card Init(TeamCardInfo card)
		{
			this.checkComponent();
			return this;
		}

		/// <summary>
		/// A flag of 1 makes the name image transparent and shows the cached sub-skill text in its
		/// place. Any other value shows the name image and clears the text.
		/// </summary>
		public override void SkillNameDisp(int flag)
		{
			this.isSlkillFlag = flag;
			if (flag == 1)
			{
				this.uiImage[0].Permeation(true);
				this.detail.text = this.cacheDetail;
			}
			else
			{
				this.uiImage[0].Permeation(false);
				this.detail.text = string.Empty;
			}
		}

		public override void Delete()
		{
			base.Delete();
			this.uiImage[0].Delete();
			base.gameObject.SetActive(false);
		}

		public void FavoriteFrameDelete()
		{
			// Index 0 is the name image, so only the favourite frames from index 1 on are made
			// transparent.
			for (int i = 1; i < this.uiImage.Length; i++)
			{
				this.uiImage[i].Permeation(true);
			}
		}

		public void ChangeFavorite(int isFavorite)
		{
			// A value of 1 hides frame 1 and shows frame 2; any other value does the reverse.
			if (isFavorite == 1)
			{
				this.uiImage[1].Permeation(true);
				this.uiImage[2].Permeation(false);
			}
			else
			{
				this.uiImage[1].Permeation(false);
				this.uiImage[2].Permeation(true);
			}
		}

		private void setCardInfo(PartyListAPI.CardList card, bool setResource = true)
		{
			this.charaID = card.characterId;
			this.cardID = card.id;
			this.kizunalevel = card.level;
			base.name = card.systemName;
			this.favorite = card.favorite;
			this.rarity = card.rarity;
			char[] separator = new char[]
			{
				'/',
				' ',
				':'
			};
			string[] array = card.createdTime.Split(separator);
			// createdTime is split on '/', ' ' and ':', and its first six fields are joined into
			// one digit string and parsed. Fewer than six fields, or a non-numeric field, throws.
			this.dateTime = long.Parse(array[0] + array[1] + array[2] + array[3] + array[4] + array[5]);
			if (setResource)
			{
				this.level.text = card.level.ToString();
				this.cacheDetail = card.subSkill.desc;
				this.detail.text = ((this.isSlkillFlag != 1) ? string.Empty : this.cacheDetail);
			}
		}

		public void GetImageIcon(string nowName, bool isIconl = false, bool isIconl_name = false)
		{
			if (!isIconl && !isIconl_name)
			{
				return;
			}
			PartyListAPI.CardList card = SingletonMonoBehaviour<TeamListAPIManager>.Instance.Card(this.MemberCardID);
			// Each image reloads only when nowName differs from that image's target name.
			if (isIconl && nowName != card.systemName + "_iconl")
			{
				base.StartCoroutine(this.GetImageWWW(card.systemName + "_iconl", FileMoveWatcher.FileType.none, false, false));
			}
			if (isIconl_name && nowName != card.systemName + "_iconl_name")
			{
				// With the skill display on, the loaded name image stays transparent.
				bool isRetry = this.isSlkillFlag == 1;
				UIImage nameImage = this.uiImage[0].Init();
				string name = card.systemName + "_iconl_name";
				FileMoveWatcher.FileType fileType = FileMoveWatcher.FileType.none;
				base.StartCoroutine(nameImage.GetImageWWW(name, fileType, isRetry, false));
				Debug.Log("iconl_name を持ってきたはず");
			}
		}

		public MemberCard CardAllBtnInit(Card.ClickEvent clickEvent)
		{
			// Counts frames from pointer down until pointer up, and Repeat restarts the count for
			// the next press. Release fires the callback with false only if the pointer was not
			// dragging and the 40th frame was not reached.
			this.button.UpdateAsObservable().SkipUntil(this.button.OnPointerDownAsObservable()).TakeUntil(this.button.OnPointerUpAsObservable().Do(delegate(PointerEventData pointer)
			{
				if (!pointer.dragging && !this.isholdingDown)
				{
					Debug.Log("クリック");
					clickEvent(false, this.CardID);
				}
			})).Select((Unit _) => 1).Scan((int sum, int addCount) => sum + addCount).Repeat<int>().Subscribe(delegate(int totalCount)
			{
				// Count 1 clears the hold flag left from an earlier press. Count 40 marks a hold
				// and fires the callback once with true.
				if (totalCount == 1)
				{
					this.isholdingDown = false;
				}
				if (totalCount == 40)
				{
					this.isholdingDown = true;
					clickEvent(true, this.CardID);
					Debug.Log("40フレーム目");
				}
			});
			return this;
		}
	}
}
