/*
 * Makes the pieces whose state matches State or State2 wait instead of removing them. Act stores
 * its argument in n and starts GimmickShakeSkill with xs and x. AfterEachAnimation calls
 * MoveGimmickUp for each index other than -1, then SkillWait(n) on the piece at that index when
 * one is present. AfterAnimation calls MoveGimmickDown, then FinishSkill. FinishSkill restores
 * GameState.Playing, hides the mask and sets isSkillLaunch to false.
 */
using Object = GameScene.Object;

namespace GameScene.Skill
{
	public class MoveGimmickWaitNumDouble : RandomSubSkill
	{
		public GameScene.Manager.PieceManager.PieceState State;
		public GameScene.Manager.PieceManager.PieceState State2;
		int n;

        #region 清除対象の条件

        public override bool Chosen(int i)
        {
            // A cell qualifies if its piece matches either state.
            return GameScene.Manager.PieceManager.PieceMap[i] != null
                && ( GameScene.Manager.PieceManager.PieceMap[i].state == State ||
                GameScene.Manager.PieceManager.PieceMap[i].state == State2 );
        }

        #endregion 清除対象の条件

        #region スキル発動中の演技

        public override void Act(int i)
		{
			// Act must run before AfterEachAnimation, which reads this stored value as the wait
			// amount.
			n = i;
			SkillAnimationmanager.GetComponent<AnimationManager>().GimmickShakeSkill(xs, x, this);
		}

        public override int GetNumber(int n)
        {
            // The parameter n hides the field n, so the wait amount set in Act is untouched.
            return Object.Grid.width * Object.Grid.height;
        }

        #endregion スキル発動中の演技


        #region 演技終了前処理

        public override void AfterEachAnimation(int i)
		{
			if (i != -1)
			{
				SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(i);
				// As in MoveGimmickWaitNum, i is a board index here, just as for
				// MoveGimmickUp above.
				Object.Piece targetL = GameScene.Manager.PieceManager.PieceMap[i];
				// A cell with no piece is skipped, so SkillWait is called only on a piece that is
				// present.
				if (targetL)
				{
					targetL.SkillWait(n);
				}
			}
		}

        #endregion 演技終了前処理

        #region 演技終了後処理
        public override void AfterAnimation()
		{
			//ステージギミック以外は背景も徐々に消していく
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickDown(xs,x);

			FinishSkill();
		}

		public override void FinishSkill()
		{
			SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
			GameScene.Manager.GameManager.SetState(GameScene.Manager.GameState.Playing);
			SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
			// Clearing isSkillLaunch here ends the launch flag once the state and mask are
			// restored.
			GameScene.Manager.SkillManager.skillMana.isSkillLaunch = false;
			return;
		}

		#endregion 演技終了後処理
	}
}
