/*
 * When the sub-skill begins, asks each target-map gadget in list order to run its Targeting.
 */
using System.Collections.Generic;

namespace GameScene.Skill
{
	using UnityEngine;
	
	public class SubSkillGadgetManager : SubSkill
	{
		[SerializeField]
		private List<TargetMapCreateGadget> targetmap;
		
		[SerializeField]
		private List<ApplyEffectGadget> effector;
		
		protected override void BeginAction ()
		{
			foreach (var target in targetmap)
			{
				target.Targeting();
			}
		}
	}
}
