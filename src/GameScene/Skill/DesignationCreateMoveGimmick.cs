/*
 * Turns player-chosen pieces into gimmick pieces of the summon type held in type. Chosen and
 * MaxGettable admit only pieces in the normal or eviPiece state. AfterChoose stores the selection
 * and starts a gimmickmake particle over it. AfterEachAnimation converts one target and raises it,
 * then AfterAnimation lowers them all before FinishSkill restores the Playing state and clears the
 * skill-launch flag.
 */
using GameScene.Manager;
using GameScene.Object;
using UnityEngine;

namespace GameScene.Skill
{
	public class DesignationCreateMoveGimmick : SubSkillNeedInput
	{
		public override bool Chosen(int num, int i, int[] chosen)
		{
			return PieceManager.PieceMap[num] != null && (PieceManager.PieceMap[num].State == PieceManager.PieceState.normal || PieceManager.PieceMap[num].State == PieceManager.PieceState.eviPiece);
		}

		public override int MaxGettable()
		{
			int num = 0;
			for (int i = 0; i < Grid.width * Grid.height; i++)
			{
				if (PieceManager.PieceMap[i] != null && (PieceManager.PieceMap[i].State == PieceManager.PieceState.normal || PieceManager.PieceMap[i].State == PieceManager.PieceState.eviPiece))
				{
					num++;
				}
			}
			return num;
		}

		public override void AfterChoose(int[] chosen, int num)
		{
			this.xs = chosen;
			this.n = num;
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(this.xs, num, this, ParticleManager.SkillParticle.gimmickmake);
		}

		public override void AfterEachAnimation(int i)
		{
			Piece piece = PieceManager.PieceMap[this.xs[i] / Grid.height * Grid.width + this.xs[i] % Grid.height];
			// Reclasses the piece in place at its own position, using the piece data looked up by
			// the summon type's integer value.
			piece.ChooseClass(piece.Position, PieceDataManager.GetPieceData((int)this.type), false, false);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(this.xs[i]);
		}

		public override void AfterAnimation()
		{
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(this.xs, this.n);
			this.FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameManager.SetState(GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
			SkillManager.skillMana.isSkillLaunch = false;
		}

		/// <summary>
		/// Summon type whose piece data each chosen piece is turned into; nothing in this class
		/// assigns it.
		/// </summary>
		public PieceManager.SummonType type;

		private int[] xs;

		private int n;
	}
}
