/*
 * Damages boss pieces several times in one skill. Act copies the picked positions and plays one
 * particle set per hit, remembering the hit count in n. AfterAnimation lowers the bosses and calls
 * SkillDamage n times on each.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class BossAttack : RandomSubSkill
	{
		private int n;

		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].isBoss;
		}

		public override void Act(int i)
		{
			// With i = 3 and one boss at position 12, posList holds three references to the same
			// array {12}, so three hits play on it.
			var posList = new int[i][];
			var pos = new int[x];
			for (int j = 0; j < x; j++)
			{
				pos[j] = xs[j];
			}
			for (int j = 0; j < i; j++)
			{
				posList[j] = pos;
			}
			n = i;
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(posList, i, this, ParticleManager.SkillParticle.hit);
		}

		public override int GetNumber(int n)
		{
			return Grid.width * Grid.height;
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);
			for (int i = 0; i < x; i++)
			{
				for (int j = 0; j < n; j++)
				{
					Piece piece = PieceManager.PieceMap[xs[i]];
					piece.SkillDamage();
				}
			}
			FinishSkill();
		}

		public override void AfterEachAnimation(int i)
		{
			// Only the first hit's animation raises the bosses, so they are raised once per skill.
			if (i == 0)
			{
				SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs, x);
			}
		}
	}
}
