/*
 * Removes the pieces whose state equals State and returns the game to play. Act picks the
 * powerfulhit or hit particle by powerfulHit, and AfterEachAnimation calls MoveGimmickUp per
 * entry. AfterAnimation calls MoveGimmickDown, then SkillDelete on each listed piece, then
 * FinishSkill. FinishSkill clears particles, sets GameState.Playing and calls disappear on the
 * screen mask.
 */
namespace GameScene.Skill
{
	public class MoveGimmickDelete : RandomSubSkill
	{
		public GameScene.Manager.PieceManager.PieceState State;
		/// <summary>
		/// Set in the Inspector to swap the hit particle for powerfulhit.
		/// </summary>
		public bool powerfulHit = false;

		#region 清除対象の条件

		public override bool Chosen(int i)
		{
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
			if (powerfulHit)
			{
				SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.powerfulhit);
			}
			else
			{
				SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs, x, this, ParticleManager.SkillParticle.hit);
			}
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

		public override void AfterAnimation()
		{
			//ステージギミック以外は背景も徐々に消していく
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);

			// 削除
			for (int i = 0; i < x; ++i)
			{
				// SkillDelete is called without a null test, so each cell read here must still
				// hold a piece.
				GameScene.Manager.PieceManager.PieceMap[xs[i]].SkillDelete();
			}

		    FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			// Play resumes before the mask is hidden.
			GameScene.Manager.GameManager.SetState(GameScene.Manager.GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}

        #endregion 演技終了後処理
    }
}
