using UnityEngine;
using GameScene.Manager;
using GameScene.Skill;

namespace GameScene.Utility
{
	/// <summary>
	/// Fires a sub skill by its system name, as the skill buttons would, without a party slot or
	/// its cut-in: the slot machine gimmick pays out with it. SkillNumber is the effect value.
	/// </summary>
	public class GameDebug
	{
		public static GameDebug instance = new GameDebug();

		public string skillName;
		public int SkillNumber;

		public void SkillAction()
		{
			GameObject prefab = Resources.Load<GameObject>("Prefabs/subSkill/" + skillName);
			SubSkill sub = prefab ? prefab.GetComponent<SubSkill>() : null;
			if (sub == null)
			{
				Debug.LogError("GameDebug: no sub skill " + skillName);
				return;
			}
			SubSkill skill = UnityEngine.Object.Instantiate(sub);
			skill.SkillAnimationmanager = SkillManager.skillMana.SkillAnimationManager;
			GameManager.SetState(GameState.Skill);
			skill.Action(SkillNumber);
		}
	}
}
