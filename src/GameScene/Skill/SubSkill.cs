/*
 * Base for sub skills. Action must run first: it caches the three managers from
 * SkillAnimationmanager, records num as EffectValue, wires the mask into the other managers and
 * calls the BeginAction hook. Subclasses then pick cells with NominationFiltering and
 * RandomSelect, play effects whose completion callback is AfterAction, or apply counts, score,
 * markers or a shuffle. AfterAction ends the skill by resuming play or by starting the chained
 * AfterInvoke, either directly or after a combo wait. Subclasses that override Action, such as
 * AllDelete, finish through the AfterAnimation, AfterEachAnimation and FinishSkill callbacks
 * instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
  [DisallowMultipleComponent]
  public abstract class SubSkill : Skill
  {
    //ShuffleCoroutine
    const float ShuffleTime = 0.1f;


    //Protectedvariables

    [HideInInspector]
    public GameObject SkillAnimationmanager;

    /// <summary>
    /// Filled from SkillAnimationmanager by Action and null before it; the helpers below and
    /// AfterAction rely on them.
    /// </summary>
    private ScreenMaskManager MaskManager;

    private ParticleManager particleManager;

    private AnimationManager animationManager;

    //発動
    [HideInInspector]
    public SubSkill AfterInvoke = null;
    /// <summary>
    /// When true and AfterInvoke is on another object, AfterAction drops pieces and waits in
    /// ComboEndChecker before starting AfterInvoke.
    /// </summary>
    [HideInInspector]
    public bool AfterInvokeIsComboed = false;//終了後に中断されるかどうか



		//PrivateVariables
		private bool IsShuffling = false;

    //Protectedproperty
    protected int EffectValue{ get; private set; }

    /// <summary>
    /// Starts equal to EffectValue on each Action and is the value AfterAction passes to
    /// AfterInvoke, so a subclass can change it for the follow-up.
    /// </summary>
    protected int AfterEffectValue{ get; set; }
    //Functions

    protected enum  ParticleType
    {
      flash=0 , shake, jump
    } 
    //中間発動満了後に何をするかの指定デリゲート型を宣言。
    public delegate void ParticleAfterAction();
    /// <summary>
    /// Checkers for NominationFiltering; empty cells are skipped before the checker is called, so
    /// it only receives non-null pieces.
    /// </summary>
    protected delegate bool PieceChecker(Piece piece);
    protected delegate bool PieceAndPositionChecker(Piece piece,int i);
    //↑指定の際に使う
    //スキル開始共通処理
    public virtual void Action(int num)
    {
      // Managers are fetched on every call because AfterAction and CallAnotherSubSkill assign
      // SkillAnimationmanager just before calling Action on another sub skill.
      MaskManager=SkillAnimationmanager.GetComponent<ScreenMaskManager>();
      particleManager=SkillAnimationmanager.GetComponent<ParticleManager>();
      animationManager=SkillAnimationmanager.GetComponent<AnimationManager>();
      EffectValue= num;
      AfterEffectValue= EffectValue;
      MaskManager.init();
      animationManager.MaskManager= MaskManager;
      particleManager.MaskManager= MaskManager;
      // BeginAction runs last so an override finds the managers wired and EffectValue set.
      BeginAction();
    }
    //各スキル起動処理
    protected virtual void BeginAction(){}
    //パーティクル再生終了時処理
    protected virtual void ParticleAfter(){}

    /// <summary>
    /// Returns matching cell indexes in ascending board order.
    /// </summary>
    protected int[] NominationFiltering(PieceChecker checker)
    {
      var nominations=new List<int>();
      for(int i=0;i< Grid.height*Grid.width;i++)
      {
        if(PieceManager.PieceMap[i]!= null && checker(PieceManager.PieceMap[i]))
        {
          nominations.Add(i);
        }
      }
      return nominations.ToArray();
    }

    protected int[] NominationFiltering(PieceAndPositionChecker checker)
    {
      var nominations=new List<int>();
      for(int i=0;i< Grid.height*Grid.width;i++)
      {
        if(PieceManager.PieceMap[i]!= null && checker(PieceManager.PieceMap[i],i))
        {
          nominations.Add(i);
        }
      }
      return nominations.ToArray();
    }
      
    /// <summary>
    /// Draws without replacement from a copy, so results are distinct and in random order. If
    /// selectNum is at least the candidate count, the same array is returned unshuffled. Asking 3
    /// of 10 gives 3 distinct cells; a negative selectNum gives an empty array.
    /// </summary>
    protected int[] RandomSelect(int[] Nomination, int selectNum)
    {
      int goalNum= selectNum;
      int nominationNum= Nomination.Length;
      var baseList=new List<int>(Nomination);
      var resultList=new List<int>();
      if(goalNum>= nominationNum)
      {
        return Nomination;
      }
      for(int t=0;t< goalNum;t++)
      {
        int selectedIndex= UnityEngine.Random.Range(0,baseList.Count);
        resultList.Add(baseList[selectedIndex]);
        baseList.RemoveAt(selectedIndex);
      }
      return resultList.ToArray();
    }


    /// <summary>
    /// Surplus is the shortfall: asking 5 from 3 candidates returns all 3 with Surplus 2; otherwise
    /// Surplus is 0.
    /// </summary>
    protected int[] RandomSelect(int[] Nomination, int selectNum, out int Surplus)
    {
      int goalNum= selectNum;
      int nominationNum= Nomination.Length;
      var baseList=new List<int>(Nomination);
      var resultList=new List<int>();
      if(goalNum>= nominationNum)
      {
        Surplus= goalNum-nominationNum;
        return Nomination;
      }
      for(int t=0;t< goalNum;t++)
      {
        int selectedIndex= UnityEngine.Random.Range(0,baseList.Count);
        resultList.Add(baseList[selectedIndex]);
        baseList.RemoveAt(selectedIndex);
      }
      Surplus=0;
      return resultList.ToArray();
    }

    /// <summary>
    /// Every case makes AfterAction the completion callback; shake and jump pass a null SubSkill so
    /// AnimationManager finishes through its AfterAction delegate.
    /// </summary>
    protected void ParticlePlay(int[] target , ParticleType particletype)
    {
      switch(particletype)
      {
        case ParticleType.flash:
          particleManager.AfterAction= AfterAction;
          particleManager.PlayParticle(target,target.Length,
            ParticleManager.SkillParticle.hit);
          break;
        case ParticleType.shake:
          animationManager.AfterAction= AfterAction;
          animationManager.PieceShakeSkill(target,target.Length,null);
          break;
        case ParticleType.jump:
          animationManager.AfterAction= AfterAction;
          animationManager.PieceJump(target,target.Length,null);
          break;
      }
    }

    /// <summary>
    /// Plays hits over several groups of cells; the cast picks the PlayParticle overload taking a
    /// SubSkill.
    /// </summary>
    protected void ParticlePlay(int[][] target , int ParticleTimes)
    {
      animationManager.MaskManager = MaskManager;
      particleManager.AfterAction= AfterAction;
      particleManager.PlayParticle(target,ParticleTimes,
        (SubSkill)null,ParticleManager.SkillParticle.hit);
    }

    protected void ParticlePlaySimultaneous(int[] target)
    {
      particleManager.AfterAction= AfterAction;
      particleManager.SimultaneousPlayParticle(target,target.Length,
        null,ParticleManager.SkillParticle.hit);
    }
    protected enum EviValue : int
    {
      bronze =1,silver=2, gold=3
    }
    //各スキル完成処理
    //目印追加系
    protected void EviPlus(int Num,bool EndEffect =true)
    {
      // With EndEffect false the skill is not ended here, so a subclass can apply more effects and
      // end it later; the count and score helpers below follow the same rule.
      PieceManager.action.GenerateMarco(new Vector3(9f,1f),
        Quaternion.identity,2,Num);
      if(!EndEffect)
      {
        return;
      }
      AfterAction();
    }
    //操作回数回復系
    //移動ステージ用
    protected void  MoveCountRecover(int Num, bool EndEffect= true)
    {
      GameManager.action.MoveCount= Num;
      AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery,1f);
      PieceManager.action.InstantiateParticle(new Vector2(-4.9f,7.5f),35,
        -5f);
      if(EndEffect)
      {
        AfterAction();
      }
    }
    //ターンステージ対応
    protected void TurnCountRecover(int Num, bool EndEffect= true)
    {
      // Acts only on move stages; elsewhere nothing changes and only the optional ending runs.
      // TimeCountRecover and TimeCountDecrease apply the same split to time and evi stages.
      if(StageManager.CurStageType== StageManager.StageType.move)
      {
        MoveCountRecover(Num,EndEffect);
        return;
      }
      if(EndEffect)
      {
        AfterAction();
      }
    }
    //タイムステージ対応
    protected void TimeCountRecover(int Num, bool EndEffect= true)
    {
      if(StageManager.CurStageType== StageManager.StageType.time
        || StageManager.CurStageType== StageManager.StageType.evi
      )
      {
        MoveCountRecover(Num,EndEffect);
        return;
      }
      if(EndEffect)
      {
        AfterAction();
      }
    }

    //操作回数減少系
    //移動ステージ
    protected void  MoveCountDecrease(int Num, bool EndEffect= true)
    {
      // MoveCountRecover assigns Num to MoveCount, while this assigns -Num and shows a different
      // particle.
      GameManager.action.MoveCount= -Num;
      PieceManager.action.InstantiateParticle(new Vector2(-4.9f,7.5f),58,
        -5f);
      if(EndEffect)
      {
        AfterAction();
      }
    }
    //ターンステージ対応
    protected void TurnCountDecrease(int Num, bool EndEffect= true)
    {
      if(StageManager.CurStageType== StageManager.StageType.move)
      {
        MoveCountDecrease(Num,EndEffect);
        return;
      }
      if(EndEffect)
      {
        AfterAction();
      }
    }
    //タイムステージ対応
    protected void TimeCountDecrease(int Num, bool EndEffect= true)
    {
      if(StageManager.CurStageType== StageManager.StageType.time
        || StageManager.CurStageType== StageManager.StageType.evi
      )
      {
        MoveCountDecrease(Num,EndEffect);
        return;
      }
      if(EndEffect)
      {
        AfterAction();
      }
    }
    //スコア増加系
    protected void ScoreIncrease(int Num, bool EndEffect= true)
    {
      GameManager.action.PuzzleScore= Num;
      AudioManager.PlaySoundEffect(AudioManager.GameSe.recovery,1f);
      PieceManager.action.InstantiateParticle(new Vector2(9.5f,3.75f),32,
        -5f);
      if(EndEffect)
      {
        AfterAction();
      }
    }
    //シャッフル系
    protected void PieceShuffle()
    {
      // Both flags are cleared before the fade so ShuffleEndWait cannot see a true value left over
      // from an earlier shuffle. FadeIn receives the shuffle start and the wait that ends the
      // skill.
      SupportManager.support.IsShuffling=false;
      IsShuffling=false;
      MaskManager.FadeIn(UnmatchedShuffle,ShuffleFadeOutWait);
    }

    protected void PieceRepositioning()
    {
      SupportManager.support.IsShuffling=false;
      IsShuffling=false;
      MaskManager.FadeIn(MatchedRepositioning,ShuffleFadeOutWait);
    }

    private void UnmatchedShuffle()
    {
      StartCoroutine(ShuffleUnmatchedPiece());
    }
    private void MatchedRepositioning()
    {
      StartCoroutine(RepositioningMatchedPiece());
    }
    /// <summary>
    /// Waits ShuffleTime (0.1 s) of frame time, then hands the shuffle to SupportManager;
    /// ShuffleEndWait finishes once either shuffle flag is true.
    /// </summary>
    private IEnumerator ShuffleUnmatchedPiece()
    {
      float time=0;
      while(time< ShuffleTime)
      {
        time+= Time.deltaTime;
        yield return 0;
      }
      SupportManager.support.Shuffle(true,false);
    }

    /// <summary>
    /// Collects the type of every piece in normal, dynaPiece or eviPiece state (type none
    /// excluded), then gives each collected cell a type drawn without replacement from that pool,
    /// 0.03 s apart. While all pieces remain, the mix of types is kept: cells holding A, A, B still
    /// hold two A and one B, in a random arrangement.
    /// </summary>
    private IEnumerator RepositioningMatchedPiece()
    {
      float time=0;
      while(time< ShuffleTime)
      {
        time+= Time.deltaTime;
        yield return 0;
      }
      AudioManager.PlaySoundEffect(AudioManager.GameSe.shuffle,1f);
      var RepositioningSourcePiece=new List<PieceManager.PieceType>();
      var RepositioningTargetPiecePosition=new List<int>();
      for(int i=0;i< Grid.height*Grid.width;i++)
      {
        Piece piece= PieceManager.PieceMap[i];
        if(piece!= null && (piece.state== PieceManager.PieceState.normal
          || piece.state== PieceManager.PieceState.dynaPiece || piece.state== PieceManager.PieceState.eviPiece)
        )
        {
          if(piece.type== PieceManager.PieceType.none)
          {
            continue;
          }
          RepositioningSourcePiece.Add(piece.type);
          RepositioningTargetPiecePosition.Add(i);
        }
      }
      int TargetNumber= RepositioningTargetPiecePosition.Count;
      // With no candidates the flag is set at once so ShuffleEndWait can end the skill.
      if(TargetNumber== 0)
      {
        IsShuffling=true;
        yield break;
      }
      for(int i=0;i< TargetNumber;i++)
      {
        Piece piece= PieceManager.PieceMap[RepositioningTargetPiecePosition[i]];
        yield return new WaitForSeconds(0.03f);
        if(piece== null)
        {
          continue;
        }
        int ChangeType= Random.Range(0, RepositioningSourcePiece.Count);
        piece.ChangeState(RepositioningSourcePiece[ChangeType],1);
        piece.StartChangeAnimation();
        RepositioningSourcePiece.RemoveAt(ChangeType);
      }
      // RuleCheck runs in a second pass, only after every type has been changed.
      for(int i=0;i< TargetNumber;i++)
      {
        Piece piece= PieceManager.PieceMap[RepositioningTargetPiecePosition[i]];
        if(piece== null)
        {
          continue;
        }
        piece.RuleCheck();
      }
      IsShuffling=true;
    }

    private void ShuffleFadeOutWait()
    {
      StartCoroutine(ShuffleEndWait());
    }
    /// <summary>
    /// Polls every frame with no time limit.
    /// </summary>
    private IEnumerator ShuffleEndWait()
    {
      while(true)
      {
        if(IsShuffling|| SupportManager.support.IsShuffling)
        {
          break;
        }
        yield return 0;
      }
      AfterAction();
    }
    //スキルの中断
    protected void SkillInterruption()
    {
      AfterAction();
    }
    //スキルの終了処理:
    private void AfterAction()
    {
      // Ends the skill in one of three ways. With no AfterInvoke, or one on this same GameObject,
      // play resumes. If not comboed, AfterInvoke starts at once with AfterEffectValue and the
      // mask stays. If comboed, the mask is hidden, pieces drop and ComboEndChecker starts
      // AfterInvoke later.
      ParticleAfter();
      SkillAnimationmanager.GetComponent<ParticleManager>().AllParticleDelete();
      if(AfterInvoke== null ||gameObject== AfterInvoke.gameObject)
      {
        GameManager.SetState(GameState.Playing);
        MaskManager.disappear();
        PieceManager.action.DropPiece(0.38f);
        return;
      }
      if(!AfterInvokeIsComboed)
      {
        AfterInvoke.SkillAnimationmanager=SkillAnimationmanager;
        AfterInvoke.Action(AfterEffectValue);
      }
      else
      {
        GameManager.SetState(GameState.Skill);
        MaskManager.disappear();
        StartCoroutine(ComboEndChecker());
        PieceManager.action.DropPiece(0.38f);
      }
    }

    /// <summary>
    /// Phase one waits for the state to leave Skill, forcing Playing after more than 1 s of frame
    /// time. Phase two waits for Playing, then restores Skill and the mask and starts AfterInvoke
    /// with AfterEffectValue.
    /// </summary>
    private IEnumerator ComboEndChecker()
    {
      float time=0;
      while(true)
      {
        time+= Time.deltaTime;
        if(GameManager.curState!= GameState.Skill)
        {
          Debug.LogWarning("ComboEnd");
          break;
        }
        if(time> 1f)
        {
          GameManager.SetState(GameState.Playing);
          Debug.LogWarning("ComboEndBreak");
          break;
        }
        yield return 0;
      }
      while(true)
      {
        if(GameManager.curState== GameState.Playing)
        {
          GameManager.SetState(GameState.Skill);
          MaskManager.appear();
          AfterInvoke.SkillAnimationmanager=SkillAnimationmanager;
          AfterInvoke.Action(AfterEffectValue);
          break;
        }
        yield return 0;
      }
    }
    /// <summary>
    /// Called once by AnimationManager or JumpAnimation after the last piece's animation when a
    /// SubSkill was passed in; does nothing here.
    /// </summary>
    public virtual void AfterAnimation()
    {

    }

    /// <summary>
    /// Called per piece with its cell index during those animations.
    /// </summary>
    public virtual void AfterEachAnimation(int i)
    {
      
    }
    /// <summary>
    /// Hides the mask and resumes play without dropping pieces, unlike AfterAction.
    /// </summary>
    public virtual void FinishSkill()
    {
      SkillAnimationmanager.GetComponent<ScreenMaskManager>().disappear();
      GameManager.SetState(GameState.Playing);
    }

    //中マネージャを経由せず直接別スキルを呼び出す処理
    protected void CallAnotherSubSkill(string subskill,int num)
    {
      // The follow-up is the child GameObject with this name. It bypasses AfterInvoke, shares
      // SkillAnimationmanager and starts with the state set to Skill.
      var nextSubSkill=transform.FindChild(subskill).GetComponent<SubSkill>();
      GameManager.SetState(GameState.Skill);
      nextSubSkill.SkillAnimationmanager= SkillAnimationmanager;
      nextSubSkill.Action(num);
    }
  }
}
