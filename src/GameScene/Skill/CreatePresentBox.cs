/*
 * Turns randomly chosen pieces whose state equals From into the gimmick with id 252 after a hit
 * particle plays on each of them. All cells are converted together once every particle has
 * finished. Then the mask is removed and the Playing state restored.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class CreatePresentBox : RandomSubSkill
	{
		/// <summary>
		/// Set for each instance; only pieces in exactly this state are picked.
		/// </summary>
		public PieceManager.PieceState From;

		private PieceManager.PieceState To = PieceManager.PieceState.present;

		public override bool Chosen(int i)
		{
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State
				== From;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation(int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for (int i = 0; i < x; i++)
			{
				GimmickToPiece(xs[i], 252);
			}
			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}
	}
}
