/*
 * Flashes every boss piece, then calls SkillDamage with EffectValue on each boss still present,
 * and finally calls DropPiece(0.38f).
 */
namespace GameScene.Skill
{
	public class BossPieceAttack : SubSkill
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
			for (int i = 0; i < TargetPiece.Length; ++i)
			{
				Object.Piece targetL = Manager.PieceManager.PieceMap[TargetPiece[i]];
				// Null PieceMap entries are skipped, so only pieces still present take damage.
				if (targetL != null)
				{
					targetL.SkillDamage(EffectValue);
				}
			}

			Manager.PieceManager.action.DropPiece(0.38f);
		}
	}
}
