/*
 * Deletes the fixed gimmicks whose state equals State. Act plays hit particles, and
 * AfterEachAnimation raises each gimmick above the mask. AfterAnimation lowers them, deletes each
 * one and finishes without dropping pieces.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Skill
{
	public class FixGimmickDelete: RandomSubSkill
	{
		/// <summary>
		/// Public so the target state can be set per instance; Chosen compares each gimmick's state
		/// against it.
		/// </summary>
		public GimmickManager.FixGimmickState State;

		public FixGimmickDelete()
		{
		}

		public override bool Chosen (int i)
		{
			return GimmickManager.fixGimmicks[i] != null && GimmickManager.fixGimmicks[i].state == State;
		}

		public override void Act (int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation (int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().FixGimmickUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().FixGimmickDown(xs, x);
			for(int i=0; i<x; i++)
			{
				GimmickManager.fixGimmicks [xs [i]].SkillDelete ();
			}
			FinishSkill ();
		}

		public override void FinishSkill()
		{
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}
	}
}
