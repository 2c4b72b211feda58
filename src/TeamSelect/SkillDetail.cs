/*
 * Fills a skill panel: the icon through UIImage.GetImage, then four texts for level, name,
 * description and value. The sub-skill overload appends the recast turns to the description. The
 * leader-skill overload shows a "no leader skill" placeholder when the icon lookup fails.
 */
using UnityEngine;
using UnityEngine.UI;
using multi;

namespace TeamSelect
{
	public class SkillDetail : UIImage
	{
		[SerializeField]
		private UIImage icon;

		[SerializeField]
		private Text[] detailText;

		protected override void Awake ()
		{
			base.Awake ();
		}

		public void Init (api.PartyListAPI.SubSkill skill, bool _value = true)
		{
			icon.GetImage (skill.icon, FileMoveWatcher.FileType.SkillIcon);
			detailText [0].text = skill.level.ToString ();
			detailText [1].text = skill.name;
			detailText [2].text = skill.desc + "(" + skill.recast + "ターン)";
			if (_value) {
				// Type 2 shows a percent, other types a "k" suffix: value 30 with type 2 gives
				// "30%". With _value false, detailText[3] keeps its previous text.
				detailText [3].text = skill.type != 2 ? skill.value + "k" : skill.value + "%";
			}
			Debug.Log ("skillTye : " + skill.type);
		}

		public void Init (api.PartyListAPI.LeaderSkill skill, bool _value = true)
		{
			// The return of GetImage serves as the test for whether a leader skill exists.
			if (icon.GetImage (skill.icon, FileMoveWatcher.FileType.SkillIcon)) {
				icon.Permeation (false);
				detailText [0].text = skill.level.ToString ();
				detailText [1].text = skill.name;
				detailText [2].text = skill.desc;
				if (_value) {
					detailText [3].text = skill.type != 2 ? skill.value + "k" : skill.value + "%";
				}
			} else {
				icon.Permeation (true);
				// Level, description and value are blanked, so nothing from a previous skill
				// remains.
				detailText [0].text = string.Empty;
				detailText [1].text = "リーダースキルなし";
				detailText [2].text = string.Empty;
				if (_value) {
					detailText [3].text = string.Empty;
				}
			}
		}

		public override void Delete ()
		{
			icon.Delete ();
		}
	}
}
