/*
 * Damages the pieces whose state equals State, then chains to "ran_delete_line" with the number
 * last handed to GetNumber. Act passes xs and x to PlayParticle with the hit effect, and
 * AfterEachAnimation calls MoveGimmickUp per entry. AfterAnimation calls MoveGimmickDown, damages
 * each piece still present, then calls FinishSkill. FinishSkill clears particles and makes the
 * chained call.
 */
namespace GameScene.Skill
{
	/// <summary>
	/// ギミック消し攻撃と直線ラインの消去
	/// </summary>
	/// <seealso cref="GameScene.Skill.SubSkill" />
	public class MoveGimmickDamageAndLineDelete : RandomSubSkill
	{
		public GameScene.Manager.PieceManager.PieceState State;
		/// <summary>
		/// Holds the argument of the most recent GetNumber call for FinishSkill; it stays 0 until
		/// GetNumber runs.
		/// </summary>
		int num;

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

		public override void AfterAnimation()
		{
			//ステージギミック以外は背景も徐々に消していく
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs, x);

			// 削除
			for (int i = 0; i < x; ++i)
			{
				Object.Piece targetL = GameScene.Manager.PieceManager.PieceMap[xs[i]];
				if (targetL)
				{
					targetL.SkillDamage();
				}
			}

			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			// num must already hold GetNumber's argument here, otherwise the chained skill
			// receives 0.
			CallAnotherSubSkill("ran_delete_line", num);
		}

        #endregion 演技終了後処理

        public override int GetNumber(int n)
        {
			// n is kept only for the chained skill; the return value is the full cell count, for
			// example 81 on a 9 by 9 grid, whatever n is.
			num = n;
            return GameScene.Object.Grid.height * GameScene.Object.Grid.width;
        }
    }
}
