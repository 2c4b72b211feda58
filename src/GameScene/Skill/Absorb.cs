/*
 * Removes aoyama-type pieces in the listed states with a hit particle, then hands over to the
 * child sub skill named "turn_recov". GetNumber returns twice its argument but keeps the argument
 * itself in j, and FinishSkill passes that kept value on.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Skill
{
  public class Absorb : RandomSubSkill
  {
    private int j;
		void Start()
		{
      PieceManager.action.LoadParticle(35);
		}
    /// <summary>
    /// A piece qualifies only if it exists, is in one of these seven states and its type is aoyama;
    /// pieces in other states are skipped.
    /// </summary>
    public override bool Chosen(int i)
    {
      return PieceManager.PieceMap[i] != null && 
        ( PieceManager.PieceMap[i].State == PieceManager.PieceState.normal
          ||PieceManager.PieceMap[i].State== PieceManager.PieceState.arrowHorizontal
          ||PieceManager.PieceMap[i].State== PieceManager.PieceState.arrowVertical
          ||PieceManager.PieceMap[i].State== PieceManager.PieceState.bomb
          ||PieceManager.PieceMap[i].State== PieceManager.PieceState.rainbow
          ||PieceManager.PieceMap[i].State== PieceManager.PieceState.eviPiece
          ||PieceManager.PieceMap[i].State== PieceManager.PieceState.dyna
        ) && PieceManager.PieceMap[i].Type == PieceManager.PieceType.aoyama;
    }
    
    public override void Act(int i)
    {
      SkillAnimationmanager.GetComponent<ParticleManager>().PlayParticle(xs,x,this,ParticleManager.SkillParticle.hit);
		}

    public override int GetNumber(int n)
    {
      j=n;
			return 2*n;
		}
    public override void AfterEachAnimation(int i)
    {
      SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceUp(xs[i]);
    }

    public override void AfterAnimation()
    {
      SkillAnimationmanager.GetComponent<ScreenMaskManager>().PieceDown();
      // This loop counter is a local that hides the field j, so the value saved by GetNumber is
      // still intact when FinishSkill reads it.
      for(int j=0;j< x; j++)
      {
        DestroyPiece(xs[j]);
      }
      PieceManager.action.DropPiece(0.38f);
      FinishSkill();
    }

    public override void FinishSkill()
    {
      SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
      CallAnotherSubSkill("turn_recov",j);
    }
  }
}
