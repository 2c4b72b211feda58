/*
 * Targets the footMark-state cells held in xs. Act plays a hit particle on each,
 * AfterEachAnimation raises that cell's moving gimmick above the mask, and AfterAnimation lowers
 * them all. FinishSkill clears the skill particles, places a particle on each targeted piece and
 * returns to Playing.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class FindFoot: RandomSubSkill
	{
		public FindFoot()
		{
		}

		public override bool Chosen (int i)
		{
			return PieceManager.PieceMap [i] != null && PieceManager.PieceMap [i].State == PieceManager.PieceState.footMark;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation (int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);
			FinishSkill ();
		}

		public override void FinishSkill()
		{
			// The particle is loaded before the loop spawns one per targeted piece, passing that
			// piece's position and transform.
			PieceManager.action.LoadParticle (103);
			SkillAnimationmanager.GetComponent<ParticleManager> ().AllParticleDelete ();
			for(int i=0; i<x; i++)
			{
				Piece p = PieceManager.PieceMap [xs [i]];
				PieceManager.action.InstantiateParticle (p.Position, 103, -5.0f, p.transform);
			}
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}
	}
}
