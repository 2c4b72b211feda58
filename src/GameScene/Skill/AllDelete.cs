/*
 * Picks pieces in the listed states at random, flashes them all at once, destroys them, negates
 * the move count, drops the board and returns to Playing. The argument to Action is replaced with
 * 81, so the number of picked pieces is the smaller of the eligible count and GetNumber(81).
 * Action is overridden without calling the base version, so the managers cached there are not set
 * for this class, and it reads them through SkillAnimationmanager.GetComponent instead.
 */
using UnityEngine;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Skill
{
    //全消し
    public class AllDelete : SubSkill
    {
        protected int x;//実際に先頭から消えていく数
        protected int[] xs = new int[Grid.width * Grid.height];//番号集合

        public AllDelete()
        { 
           
        }

    public override void Action(int num)
    {
      num=81;//現状999*999=1*1以上の数で選ぶ意味はあまりない。知らんけど
			int[] p;
			int j;
			int[] ps = new int[Grid.width * Grid.height];
			int n = 0;
			for (int i = 0; i < Grid.width * Grid.height; i++)
			{
				if (this.Chosen(i))
				{
					ps[n] = i;
          n++;
				}
			}
			this.x = n;

      int r;
      // r is the smaller of the eligible count and GetNumber(num): with 100 eligible pieces and
      // GetNumber returning 81, r is 81; with 30 eligible, r is 30.
      if(n <= this.GetNumber(num))
      {
        r=n;
      }else{
        r= this.GetNumber(num);
      }
      p = new int[r];
      // Since num was set to 81 above, only r being 0 (no eligible piece) ends the skill here,
      // skipping the animation.
      if(r== 0 || num==0)
      {
        this.FinishSkill();
        return;
      }

      // Draws indexes into ps until r distinct ones are found; check rejects repeats and i
      // advances only on a new index. Since r is at most n, enough distinct indexes exist for the
      // loop to finish.
      for (int i = 0; i < r;)
			{
        j = Random.Range(0, n);
        if(!this.check(p,j,i))
        {
          continue;
        }
        this.xs[i] = ps[j];
        p[i] = j;
        ++i;
      }
      this.x = r;
			this.Act(num);
    }

    private bool Chosen(int i)
    {
      Object.Piece p=PieceManager.PieceMap[i];
      return p!=null && 
        ( p.State == PieceManager.PieceState.normal
          ||p.State== PieceManager.PieceState.arrowHorizontal
          ||p.State== PieceManager.PieceState.arrowVertical
          ||p.State== PieceManager.PieceState.bomb
          ||p.State== PieceManager.PieceState.rainbow
          ||p.State== PieceManager.PieceState.eviPiece
          ||p.State== PieceManager.PieceState.dyna
        );
    }

    private void Act(int i)
    {
      SkillAnimationmanager.GetComponent<ParticleManager>().SimultaneousPlayParticle(xs,x,this,
        ParticleManager.SkillParticle.hit);
    }

    public override void AfterEachAnimation(int i)
    {
      SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
    }
    
    public override void AfterAnimation()
    {
      SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
      for(int j=0;j< x; j++)
      {
        DestroyPiece(xs[j]);
      }
      GameManager.action.MoveCount=-GameManager.action.MoveCount; 
      PieceManager.action.DropPiece(0.38f);
      FinishSkill();
    }

    public override void FinishSkill()
    {
      SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
      GameManager.SetState(GameState.Playing);
      SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
    }

    public virtual int GetNumber(int n)
    {
      return n;
		}

    private bool check(int[] array, int num, int i)
    {
      for (int j = 0; j < i; ++j)
      {
        if (num == array[j])
        {
          return false;
        }
      }
      return true;
		}

	}
}
