/*
 * Lets the player pick ordinary or special pieces through the input-driven base, then destroys
 * them. MaxGettable counts the pieces Chosen would accept. AfterChoose stores the selection and
 * plays hit particles, and AfterAnimation destroys the pieces and drops the board. FinishSkill
 * then chains "bone_attack" at once and "jack_attack" 0.4 s later.
 */
using System.Collections;
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class BoneDelete : SubSkillNeedInput
	{
		private int[] xs;

		private int n;

		public override bool Chosen(int num, int i, int[] chosen)
		{
			if (PieceManager.PieceMap[num] == null)
			{
				return false;
			}
			PieceManager.PieceState state = PieceManager.PieceMap[num].State;
			// Must match the state set in MaxGettable, or the maximum offered to the player would
			// not equal the number of pieces that can actually be picked.
			if (state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece)
			{
				return true;
			}
			return false;
		}

		public override int MaxGettable()
		{
			int num = 0;
			for (int i = 0; i < Grid.width * Grid.height; i++)
			{
				if (!(PieceManager.PieceMap[i] == null))
				{
					PieceManager.PieceState state = PieceManager.PieceMap[i].State;
					if (state == PieceManager.PieceState.normal || state == PieceManager.PieceState.arrowHorizontal || state == PieceManager.PieceState.arrowVertical || state == PieceManager.PieceState.bomb || state == PieceManager.PieceState.rainbow || state == PieceManager.PieceState.eviPiece)
					{
						num++;
					}
				}
			}
			return num;
		}

		public override void AfterChoose(int[] chosen, int num)
		{
			// Keeps the caller's array reference, not a copy; only the first num entries are used.
			xs = chosen;
			n = num;
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, num, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for (int i = 0; i < n; i++)
			{
				DestroyPiece(xs[i]);
			}
			PieceManager.action.DropPiece(0.38f);
			FinishSkill();
		}

		public override void FinishSkill()
		{
			CallAnotherSubSkill("bone_attack", Grid.width * Grid.height);
			// jack_attack comes from a coroutine, so it fires 0.4 s later only while this
			// component stays active.
			StartCoroutine(JackDamage());
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
		}

		private IEnumerator JackDamage()
		{
			yield return new WaitForSeconds(0.4f);
			CallAnotherSubSkill("jack_attack", Grid.width * Grid.height);
		}
	}
}
