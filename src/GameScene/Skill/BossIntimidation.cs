/*
 * Flashes every boss piece, then calls SkillWait with EffectValue on each boss still in PieceMap,
 * and finally calls DropPiece(0.38f).
 */
namespace GameScene.Skill
{
	public class BossIntimidation : SubSkill
	{
		int[] TargetPiece;

		public bool Chosen(Object.Piece piece)
		{
			if (piece == null) return false;
			return piece.isBoss;
		}

		protected override void BeginAction()
		{
			TargetPiece = NominationFiltering(Chosen);

			ParticlePlay(TargetPiece, ParticleType.flash);
		}

		/// <summary>
		/// 演技終了後処理
		/// </summary>
		protected override void ParticleAfter()
		{
			// TargetPiece is filled in BeginAction, so this must run after it.
			for (int i = 0; i < TargetPiece.Length; ++i)
			{
				if(Manager.PieceManager.PieceMap[TargetPiece[i]])
					Manager.PieceManager.PieceMap[TargetPiece[i]].SkillWait(EffectValue);
			}

			Manager.PieceManager.action.DropPiece(0.38f);
		}
	}
}
