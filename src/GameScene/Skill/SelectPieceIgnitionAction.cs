/*
 * For each target index, calls SkillAction on the piece there; empty cells are skipped without
 * error.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class SelectPieceIgnitionAction : DesignationSubSkill
	{
		protected override void ProcessToTarget (int[] target)
		{
			for(int i=0;i<target.Length;i++)
			{
				Piece Temp = PieceManager.PieceMap[target[i]];
				
				if (Temp != null)
				{
					Temp.SkillAction();
				}
			}
		}
	}
}
