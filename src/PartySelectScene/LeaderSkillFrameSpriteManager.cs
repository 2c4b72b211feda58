using UnityEngine;
using UnityEngine.UI;

namespace PartySelectScene
{
	/// <summary>
	/// Switches the leader skill frame between normal and no leader skill.
	/// </summary>
	public class LeaderSkillFrameSpriteManager : MonoBehaviour
	{
		public void ToNormalSprite()
		{
			Transform transform = base.transform.FindChild("LeaderSkill");
			transform.gameObject.SetActive(true);
			transform.FindChild("Explanation").gameObject.SetActive(true);
			transform.FindChild("LevelImage").gameObject.SetActive(true);
			transform.FindChild("Image").gameObject.SetActive(true);
		}

		/// <summary>
		/// Shows the no-leader-skill label and hides the explanation, level and image children.
		/// ToNormalSprite re-activates the frame and these children.
		/// </summary>
		public void ToNoneSprite()
		{
			Transform transform = base.GetComponent<Transform>().FindChild("LeaderSkill");
			transform.transform.FindChild("Name").GetComponent<Text>().text = "リーダースキルなし";
			transform.transform.FindChild("Explanation").gameObject.SetActive(false);
			transform.transform.FindChild("LevelImage").gameObject.SetActive(false);
			transform.transform.FindChild("Image").gameObject.SetActive(false);
		}
	}
}
