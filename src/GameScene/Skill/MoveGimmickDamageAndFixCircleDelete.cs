/*
 * Damages the pieces whose state equals State and then chains to another sub skill. Act passes xs,
 * x and this skill to PlayParticle with the hit effect, and AfterEachAnimation calls MoveGimmickUp
 * per entry. AfterAnimation calls MoveGimmickDown, then SkillDamage on each piece still present,
 * then FinishSkill. FinishSkill clears all particles and calls CallAnotherSubSkill with
 * "fix_mid_circle" and 1.
 */
namespace GameScene.Skill
{
    public class MoveGimmickDamageAndFixCircleDelete : RandomSubSkill
	{
		public GameScene.Manager.PieceManager.PieceState State;

		#region 清除対象の条件

		public override bool Chosen(int i)
		{
			// Empty cells fail the null check before state is read.
			return GameScene.Manager.PieceManager.PieceMap[i] != null && GameScene.Manager.PieceManager.PieceMap[i].state == State;
		}

		#endregion 清除対象の条件

		#region スキル発動中の演技

		/// <summary>
		/// 選ばれたピースのエフェクトを再生する
		/// </summary>
		/// <param name="i"></param>
		public override void Act(int i)
		{
			// エフェクトを表示する
			SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
		}

		#endregion スキル発動中の演技


		#region 演技終了前処理

		/// <summary>
		/// 一体ピース削除後の動き
		/// </summary>
		/// <param name="i"></param>
		public override void AfterEachAnimation(int i)
		{
			//背景のマスクを徐々に消していく
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(xs[i]);
		}

		#endregion 演技終了前処理

		#region 演技終了後処理

		/// <summary>
		/// ピース削除
		/// </summary>
		public override void AfterAnimation()
		{
			//ステージギミック以外は背景も徐々に消していく
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);

			// 削除
			for (int i = 0; i < x; ++i)
			{
				Object.Piece targetL = GameScene.Manager.PieceManager.PieceMap[xs[i]];
				// Cells that no longer hold a piece are skipped.
				if (targetL)
				{
					targetL.SkillDamage();
				}
			}

			// FinishSkill runs only after every damage call, so the chained sub skill starts with
			// the damage already applied.
			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			CallAnotherSubSkill("fix_mid_circle", 1);
		}

		#endregion 演技終了後処理

		/// <summary>
		/// ギミックパネル数の取得
		/// </summary>
		/// <param name="n"></param>
		/// <returns></returns>
		public override int GetNumber(int n)
		{
			// Ignores n and returns the whole cell count, for example 63 for width 7 and height 9.
			return GameScene.Object.Grid.height * GameScene.Object.Grid.width;
		}

	}
}
