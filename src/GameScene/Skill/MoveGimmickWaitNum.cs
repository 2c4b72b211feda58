/*
 * Makes the pieces whose state equals State wait instead of removing them. Act stores its argument
 * in n and starts GimmickShakeSkill with xs and x. AfterEachAnimation calls MoveGimmickUp and
 * SkillWait(n) for each index it receives other than -1. AfterAnimation calls MoveGimmickDown and
 * FinishSkill, which also sets SkillManager.skillMana.isSkillLaunch to false.
 */
namespace GameScene.Skill
{
	public class MoveGimmickWaitNum : RandomSubSkill
	{
		public GameScene.Manager.PieceManager.PieceState State;
		int n;

        #region 清除対象の条件

        public override bool Chosen(int i)
        {
            return GameScene.Manager.PieceManager.PieceMap[i] != null && GameScene.Manager.PieceManager.PieceMap[i].state == State;
        }

        #endregion 清除対象の条件

        #region スキル発動中の演技

        public override void Act(int i)
		{
			// n becomes the amount later passed to SkillWait, so Act must run before
			// AfterEachAnimation.
			n = i;
			SkillAnimationmanager.GetComponent<AnimationManager>().GimmickShakeSkill(xs,x,this);
		}

        public override int GetNumber(int n)
        {
            // The parameter n hides the field n, so this call leaves the wait amount unchanged.
            return GameScene.Object.Grid.width * GameScene.Object.Grid.height;
        }


        #endregion スキル発動中の演技


        #region 演技終了前処理

        public override void AfterEachAnimation(int i)
		{
			// An index of -1 skips both the mask move and the wait.
			if (i != -1)
			{
				SkillAnimationmanager.GetComponent<ScreenMaskManager>().MoveGimmickUp(i);
				// The piece at i is used without a null test, so that cell must hold a piece.
				GameScene.Manager.PieceManager.PieceMap[i].SkillWait(n);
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
			GameScene.Manager.SkillManager.skillMana.isSkillLaunch = false;
			return;
		}

		#endregion 演技終了後処理
	}
}
