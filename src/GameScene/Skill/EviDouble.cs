/*
 * Action sets eviPer to 2 and eviTurn to num, plays a sound and a particle, then finishes the
 * skill and clears isSkillLaunch. When num is 0, it skips those effects and only finishes.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class EviDouble: SubSkill
	{
		public EviDouble()
		{
		}

		void Start ()
		{
		}

		public override void Action (int num)
		{
			PieceManager.action.LoadParticle (32);
			if (num == 0) {
				FinishSkill ();
				SkillManager.skillMana.isSkillLaunch = false;
			} else {
				GameManager.action.eviPer = 2;
				GameManager.action.eviTurn = num;
				AudioManager.PlaySoundEffect (AudioManager.GameSe.recovery, 1);
				PieceManager.action.InstantiateParticle (new Vector2 (9.1f, 0.25f), 32, -5.0f, null);
				FinishSkill ();
				SkillManager.skillMana.isSkillLaunch = false;
			}
		}

		/// <summary>
		/// Left empty because Action finishes the skill itself.
		/// </summary>
		public override void AfterAnimation ()
		{

		}

	}
}
