/*
 * Removes the pieces whose state matches either State or State2, then returns the game to play.
 * Act picks the powerfulhit or hit particle by powerfulHit, and AfterEachAnimation calls
 * MoveGimmickUp per entry. AfterAnimation calls MoveGimmickDown, then SkillDelete on each listed
 * piece, then FinishSkill. FinishSkill clears all particles, sets GameState.Playing and calls
 * disappear on the screen mask.
 */
namespace GameScene.Skill
{
	public class MoveGimmickDoubleDelete : RandomSubSkill
	{
		public GameScene.Manager.PieceManager.PieceState State;
		public GameScene.Manager.PieceManager.PieceState State2;
		public bool powerfulHit = false;

        #region 清除対象の条件

        public override bool Chosen(int i)
        {
            // A cell qualifies if its piece matches either state, so setting State2 equal to State
            // behaves like matching a single state.
            return GameScene.Manager.PieceManager.PieceMap[i] != null 
                && ( GameScene.Manager.PieceManager.PieceMap[i].state == State
                || GameScene.Manager.PieceManager.PieceMap[i].state == State2 );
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

		/// <summary>
		/// ピースの削除処理
		/// </summary>
		public override void AfterAnimation()
		{
			//ステージギミック以外は背景も徐々に消していく
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);

			// 削除
			for (int i = 0; i < x; ++i)
			{
				// SkillDelete is called with no null test, so every cell read here must still hold
				// a piece.
				GameScene.Manager.PieceManager.PieceMap[xs[i]].SkillDelete();
			}
		    // FinishSkill follows the deletions, so play resumes only after every chosen piece is
		    // removed.
		    FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			// The state goes back to Playing before disappear hides the mask.
			GameScene.Manager.GameManager.SetState(GameScene.Manager.GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
		}

		#endregion 演技終了後処理
	}
}
