/*
 * Replaces the normal pieces held in xs with pieces of one of three types. Act plays a hit
 * particle on each cell, and AfterEachAnimation raises that cell's piece above the mask.
 * AfterAnimation rewrites each cell, and FinishSkill then clears particles, restores Playing and
 * hides the mask.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
	public class DonutsSummon: RandomSubSkill
	{
		public DonutsSummon()
		{
		}

		public override bool Chosen (int i)
		{
			return PieceManager.PieceMap [i] != null && PieceManager.PieceMap [i].State == PieceManager.PieceState.normal;
		}

		public override void Act(int i)
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().PlayParticle (xs, x, this, ParticleManager.SkillParticle.hit);
		}

		public override void AfterEachAnimation (int i)
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
			for(int i=0; i<x; i++)
			{
				// Range(0, 3) gives 0, 1 or 2, mapped to types 61, 62 and 63; the initial 61 is
				// overwritten in every branch.
				int num = UnityEngine.Random.Range(0, 3);
				Debug.Log(num);
				int type = 61;
				if(num == 0){
					type = 61;
				}else if(num==1){
					type = 62;
				}else{
					type = 63;
				}
				Piece piece = PieceManager.PieceMap [xs [i]];
				// Unity's bool conversion is false for a missing or destroyed piece. In that case
				// a new piece is created at column xs[i] / Grid.height and row xs[i] % Grid.height
				// instead of reclassing the existing one.
				if (piece) {
					piece.ChooseClass (piece.Position, PieceDataManager.GetPieceData (type), false, false);
				} else {
					PieceManager.action.PieceInstantiate (xs [i] / Grid.height, xs [i] % Grid.height, null, type);
				}
			}
			FinishSkill ();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager> ().AllParticleDelete ();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}
	}
}
