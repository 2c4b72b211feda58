/*
 * Places a fixed gimmick on randomly chosen occupied cells that have none yet, one cell for each
 * finished particle, then lowers the mask and returns to play. Chosen feeds the selection and Act
 * starts the particles. AfterEachAnimation creates the gimmick for one entry of xs, and
 * AfterAnimation ends the skill.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class CreateBoard : RandomSubSkill
	{
		public override bool Chosen(int i)
		{
			// Accepts every state declared from normal through timeCube, so reordering PieceState
			// changes which pieces qualify.
			return PieceManager.PieceMap[i] != null && PieceManager.PieceMap[i].State
				>= PieceManager.PieceState.normal && PieceManager.PieceMap[i].State <= PieceManager.PieceState.timeCube
				&& GimmickManager.fixGimmicks[i].state == GimmickManager.FixGimmickState.none;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.gimmickmake);
		}

		public override void AfterEachAnimation(int i)
		{
			GimmickManager.RegenerationFixGimmick(new Vector2(xs[i] / Grid.height, xs[i] % Grid.height), true, 109);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().FixGimmickUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().FixGimmickDown(xs, x);
			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
			SkillManager.skillMana.isSkillLaunch = false;
		}
	}
}
