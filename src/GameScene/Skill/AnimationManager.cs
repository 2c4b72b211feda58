/*
 * Plays a per-piece jump or shake over a list of board cells, one piece every interval frames,
 * driven from Update. Each of PieceJump, PieceShakeSkill and GimmickShakeSkill starts a new queue
 * when idle (count 0) and appends to the current one when count is exactly 1. For an empty batch
 * or any other count it does not animate and calls the skill's AfterAnimation or the AfterAction
 * delegate at once. Play attaches a JumpAnimation or ShakeAnimation to each piece and flags the
 * last one, whose component ends the sequence through the SubSkill or through PieceAnimationAfter.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScene.Manager;

namespace GameScene.Skill
{
public class AnimationManager : GameScene.Object.Grid
{
  private SubSkill skill;
  private List<AnimationManager.SkillAnimation> state;
  private List<int> piece;
  /// <summary>
  /// Frames between the start of one piece's animation and the next.
  /// </summary>
  private const int interval = 5;
  [HideInInspector]
  public ScreenMaskManager MaskManager;


  [HideInInspector]
  public SubSkill.ParticleAfterAction AfterAction;
  /// <summary>
  /// num is the queue length, intervalcount how many pieces have been started, and count the frames
  /// left before the next start (0 when idle).
  /// </summary>
  private int num;
  private int count;
  private int intervalcount;
  public enum SkillAnimation
  {
    PieceJump=1, PieceShakeSkill,GimmickShakeSkill
  }
  
  void Update()
  {
    // Trace with num 3: a start call sets count to 1, which reaches 0 on the next frame and plays
    // piece 0. Pieces 1 and 2 follow 5 frames apart, and piece 2 is played with last set and count
    // left at 0.
    if(count > 0)
    {
      --count;
      if(count == 0)
      {
        ++intervalcount;
        if(intervalcount == num)
        {
          Play(this.piece[intervalcount - 1], true, state[intervalcount - 1]);
          return;
        }
        Play(piece[intervalcount - 1], false, state[intervalcount - 1]);
        this.count = interval;
      }
    }
  }

  public void PieceJump(int[] p, int n,SubSkill s)
  {
    if(n != 0 && count==0)
    {
      state= new List<AnimationManager.SkillAnimation>();
      piece= new List<int>();
      for(int j = 0; j < n; ++j)
      {
        state.Add(SkillAnimation.PieceJump);
        piece.Add(p[j]);
      }
      this.num = n;
      skill= s;
      this.intervalcount = 0;
      this.count = 1;
      return ;
    }
    else if(n != 0 && count==1)
    {
      for(int j = 0; j < n; ++j)
      {
        state.Add(SkillAnimation.PieceJump);
        piece.Add(p[j]);
      }
      this.num += n;
    }else{
      if(s!= null)
      {
        s.AfterAnimation();
      }
      else
      {
        AfterAction();
      }
    }
  }

  public void PieceShakeSkill(int[] p, int n,SubSkill s)
  {
    if(n != 0 && count==0)
    {
      state= new List<AnimationManager.SkillAnimation>();
      piece= new List<int>();
      for(int j = 0; j < n; ++j)
      {
        state.Add(SkillAnimation.PieceShakeSkill);
        piece.Add(p[j]);
      }
      this.num = n;
      this.skill= s;
      this.intervalcount = 0;
      this.count = 1;
      return ;
    }
    else if(n != 0 && count==1)
    {
      for(int j = 0; j < n; ++j)
      {
        state.Add(SkillAnimation.PieceShakeSkill);
        piece.Add(p[j]);
      }
      this.num += n;
    }else{
      if(s!= null)
      {
        s.AfterAnimation();
      }
      else
      {
       AfterAction();
      }
    }
  }

  public void GimmickShakeSkill(int[] p,int n, SubSkill s)
  {
    if(n != 0 && count==0)
    {
      state= new List<AnimationManager.SkillAnimation>();
      piece= new List<int>();
      for(int j = 0; j < n; ++j)
      {
        state.Add(SkillAnimation.GimmickShakeSkill);
        piece.Add(p[j]);
      }
      this.num = n;
      this.skill= s;
      this.intervalcount = 0;
      this.count = 1;
      return ;
    }
    else if(n != 0 && count==1)
    {
      for(int j = 0; j < n; ++j)
      {
        state.Add(SkillAnimation.GimmickShakeSkill);
        piece.Add(p[j]);
      }
      this.num += n;
    }else{
      if(s!= null)
      {
        s.AfterAnimation();
      }
      else
      {
        AfterAction();
      }
    }
  }

  private void Play(int i, bool b, SkillAnimation s)
  {

    // With a skill, jump pieces report through JumpAnimation on landing, while shake pieces call
    // AfterEachAnimation here before shaking; cells whose piece is gone are skipped.
    if(skill!= null)
    {
      switch(s)
      {
        case SkillAnimation.PieceJump:
          if(PieceManager.PieceMap[i])
          {
            PieceManager.PieceMap[i].gameObject.AddComponent<JumpAnimation>();
            PieceManager.PieceMap[i].gameObject.GetComponent<JumpAnimation>().Jump(i, b,skill);
          }
          break;
        case SkillAnimation.PieceShakeSkill:
          skill.AfterEachAnimation(i);
          if(PieceManager.PieceMap[i])
          {
            PieceManager.PieceMap[i].gameObject.AddComponent<ShakeAnimation>();
            PieceManager.PieceMap[i].gameObject.GetComponent<ShakeAnimation>().ShakePieces(-1, b,skill);
          }
          break;
        case SkillAnimation.GimmickShakeSkill:
          skill.AfterEachAnimation(i);
          if(PieceManager.PieceMap[i])
          {
            PieceManager.PieceMap[i].gameObject.AddComponent<ShakeAnimation>();
            PieceManager.PieceMap[i].gameObject.GetComponent<ShakeAnimation>().ShakePieces(-1, b,skill);
          }
          break;
      }
      return ;
    }
    // Without a skill, the components report through PieceAnimationAfter and the cell must hold a
    // piece; GimmickShakeSkill has no case in this switch.
    switch(s)
    {
      case SkillAnimation.PieceJump:
        var jmp=PieceManager.PieceMap[i].gameObject.AddComponent<JumpAnimation>();
        jmp.AnimationAfter= PieceAnimationAfter;
        jmp.MaskManager= MaskManager;
        jmp.Jump(i,b);
        break;
      case SkillAnimation.PieceShakeSkill:
        var shk=PieceManager.PieceMap[i].gameObject.AddComponent<ShakeAnimation>();
        shk.MaskManager = MaskManager;
        shk.AnimationAfter= PieceAnimationAfter;
        shk.ShakePieces(i,b);
        break;
    }

  }

  /// <summary>
  /// Completion for sequences without a skill: lowers the raised pieces and runs the delegate,
  /// which SubSkill's ParticlePlay sets to its AfterAction.
  /// </summary>
  private void PieceAnimationAfter()
  {
    MaskManager.PieceDown();
    AfterAction();
  }
}
}
