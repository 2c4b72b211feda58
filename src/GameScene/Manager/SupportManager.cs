/*
 * Finds the swaps that would form a line of three on a 9 by 9 board, highlights one as a hint
 * after the player has been idle, plays it in automatic mode, and rearranges the pieces or ends
 * the game when no move is left. getMapData copies the live pieces and walls into myPieceMap and
 * myWallMap. onePieceChecker, getTheDiffentPiece and getThePiecesList search those grids, and
 * CheckOnePowerPiece covers power pieces; the move found goes into myCheckedPieces, which
 * StartAnimation, StopAnimation and AutomaticMove read. Shuffle reuses myPieceMap to plan new
 * types with FixPiecesSmartly until a move exists, and a coroutine then applies them. lastTapTime
 * is reset from many places and drives every idle timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameScene.Object;
using GameScene.Manager;

namespace GameScene.Manager {
  /// <summary>
  /// Cells are indexed i = r * 9 + c with r = i / 9 and c = i % 9, and width is used as the row
  /// stride, so the code relies on width and height from Grid both being 9.
  /// </summary>
  public class SupportManager : Grid {
    /// <summary>
    /// States listed here count as movable in getMapData, which looks them up by the state's
    /// integer written as a string. State 6 is handled before this lookup, and any other state
    /// leaves the cell at -1.
    /// </summary>
    Dictionary<string, int> movableStates = new Dictionary<string, int>{
      { "0", 0 },
      { "1", 1 },
      { "2", 2 },
      { "3", 3 },
      { "4", 4 },
      { "5", 5 },
      { "7", 7 },
      { "9", 9 },
      { "10", 10 },
      { "11", 11 },
      { "12", 12 },
      { "245", 245 },
    };
    /// <summary>
    /// Set in Awake, so it holds whichever instance woke last.
    /// </summary>
    public static SupportManager support;
    /// <summary>
    /// Last hint as reference cell, swap candidate, other matching cell and starting cell; a power
    /// hint stores -1 where it has no partner.
    /// </summary>
    int[] checkedPieces = {-1, -1, -1, -1};
    public int dustnumber;
    /// <summary>
    /// Current hint, shared by the finders, the hint animation and AutomaticMove. A successful
    /// check replaces it, and every CheckOnePowerPiece call resets it, so CheckPowerPiece returning
    /// false leaves it empty with checkBeginPos -1.
    /// </summary>
    checkedPiece myCheckedPieces = new checkedPiece();
    /// <summary>
    /// Per cell [r, c]: -1 means no usable piece, 0 to 5 is a type id in typeCollection order,
    /// offsetNum plus an id marks a state 6 piece, and -2 an unknown type. During Shuffle it holds
    /// planned types instead.
    /// </summary>
    int[,] myPieceMap = new int[9, 9];
    /// <summary>
    /// Wall Type per cell or -1. The neighbour checks show that 1 blocks the r+1 side, 2 the c+1
    /// side, 3 the r-1 side and 4 the c-1 side.
    /// </summary>
    int[,] myWallMap = new int[9, 9];
    /// <summary>
    /// The index is the type id used in myPieceMap; the change coroutines turn planned ids back
    /// into types through this list.
    /// </summary>
    List<PieceManager.PieceType> typeCollection = new List<PieceManager.PieceType>{
       PieceManager.PieceType.aoyama,
       PieceManager.PieceType.seki,
       PieceManager.PieceType.natsume,
       PieceManager.PieceType.imaoji,
       PieceManager.PieceType.watabe,
       PieceManager.PieceType.yui,
     };
    /// <summary>
    /// Rebuilt on each CheckPattern call with one entry per cell that has a free run of two.
    /// </summary>
    List<int[]> patternAvailablePosList = new List<int[]>();
    /// <summary>
    /// Start time of the idle interval; CheckSwapable compares it against 0.7 s in automatic play
    /// and 5 s otherwise.
    /// </summary>
    float lastTapTime = 0.0f;
    /// <summary>
    /// True while the hint pieces play their highlight, so the hint is neither started twice nor
    /// stopped when idle.
    /// </summary>
    bool isAnimating = false;
    [SerializeField] private Image shuffelImage; // シャッフルのスプライト変更用
    [SerializeField] private Image shuffelBackGround; // シャッフルのスプライト変更用
    /// <summary>
    /// Set by WaitForContinue; the next CheckSwapable call only restarts the idle timer and clears
    /// it.
    /// </summary>
    bool isWaitingContinue = false;
    /// <summary>
    /// Number of FixPiecesSmartly rounds in the current shuffle; Shuffle resets it to 0 whether it
    /// succeeds or gives up.
    /// </summary>
    int noLoop;
    /// <summary>
    /// Remembers that a skill ran so a full recheck is made once the state returns to Playing or
    /// DropAndSpawn.
    /// </summary>
    bool isLeaderSkillON;
    /// <summary>
    /// All six type ids; FixPiecesSmartly trims a copy to the first PieceLimit entries.
    /// </summary>
    List<int> typeIDCollector = new List<int>{0, 1, 2, 3, 4, 5};
    /// <summary>
    /// Added to the type id of state 6 pieces. They still match their plain type by a difference of
    /// exactly 50 yet stay distinguishable: a seki piece in state 6 is 51, and |51 - 1| = 50
    /// matches seki 1.
    /// </summary>
    const int offsetNum = 50;
    float time = 5.0f;

    /// <summary>
    /// Set true when the skill version of the change coroutine finishes.
    /// </summary>
    public bool IsShuffling = false;

    /// <summary>
    /// Registers this instance as the static support before other objects run their Start.
    /// </summary>
    void Awake(){
      support = this;
    }

    /// <summary>
    /// skill skips the overlay and uses the skill coroutine; pumpkin makes that coroutine change
    /// one cell per frame.
    /// </summary>
    public void Shuffle(bool skill = false, bool pumpkin = false){
      Debug.Log("Shuffle");
      // The game is paused for the whole rearrangement; only changePiecesAuto sets it back to
      // Playing.
      GameManager.SetState(GameState.Pause);
      if(!skill){
        shuffelImage.enabled = true;
        shuffelBackGround.enabled = true;
      }
      //PlayShuffleSound
      AudioManager.PlaySoundEffect(AudioManager.GameSe.shuffle, 1.0f);
      // Stops the current hint before myPieceMap is overwritten, while its pieces can still be
      // reached.
      StopAnimation();
      // Clearing the plan makes the first PiecesChecker call find nothing, so at least one
      // FixPiecesSmartly round always runs.
      for (int i = 0; i < width * height; ++i)
      {
        myPieceMap[i / 9, i % 9] = -1;
      }

      // Each round draws new random types and bumps noLoop, and the loop stops once a plan
      // contains a move. The checker reads myWallMap from the last getMapData call.
      while(!PiecesChecker() && noLoop < 2001)
      {
        Debug.Log("Shuffle!!!");
        FixPiecesSmartly();
      }
      // A counter above 1999 means about two thousand plans were tried; the overlay is hidden and
      // the game is ended instead of changing pieces.
      if(noLoop > 1999)
      {
        noLoop = 0;
        Debug.LogError("No infinite loop");
        shuffelImage.enabled = false;
        shuffelBackGround.enabled = false;
        GameOverProcess.action.QuitGame();
        return;
      }
      noLoop = 0;

      // The skill path returns here because its coroutine neither hides the overlay nor restores
      // the Playing state.
      if(skill){
        PiecesChangeAnimationForSkill(pumpkin);
        return;
      }
      PiecesChangeAnimation();
    }

    /// <summary>
    /// Called when play waits for a continue; the flag delays the next idle check by one reset of
    /// the timer.
    /// </summary>
    public void WaitForContinue(){
      isWaitingContinue = true;
      lastTapTime = Time.time;
    }

    /// <summary>
    /// Polled repeatedly; it decides from game state and elapsed time whether to recheck, auto move
    /// or show the hint.
    /// </summary>
    public void CheckSwapable() {
      //スキル発動中か判定
      if (GameManager.CheckState(GameState.Skill)) {
        isLeaderSkillON = true;
        lastTapTime = Time.time;
        if (isAnimating) {
          StopAnimation();
        }
      }
      //スキル終了後に動かせるかチェック
      if (isLeaderSkillON)
      {
        // The board can have changed during the skill, so it is checked at once rather than after
        // the idle delay.
        if (GameManager.CheckState(GameState.Playing) || GameManager.CheckState(GameState.DropAndSpawn))
        {
          isLeaderSkillON = false;
          CheckSwapableImmidiately();
        }
      }
      if (isWaitingContinue) {
        lastTapTime = Time.time;
        isWaitingContinue = false;
      }

      // Automatic play acts every 0.7 s and returns, so the 5 s hint branch never runs in that
      // mode.
      if (StageDataManager.isAutomaticPlay == true)
      {
        if ((Time.time - lastTapTime) > .7f && !isAnimating && !isWaitingContinue)
        {
          Debug.Log("CheckSwapable");
          if (myCheckedPieces.checkBeginPos != -1)
          {
            getMapData();
            // Checks run in order and stop at the first hit: the old hint's cell, a power move
            // from it, any cell, then any power pair. Only when all four fail is the board
            // shuffled.
            if (!onePieceChecker(myCheckedPieces.checkBeginPos) && !CheckOnePowerPiece(myCheckedPieces.checkBeginPos) && !PiecesChecker() && !CheckPowerPiece())
            {
              Shuffle();
            }
          }
          // Plays whatever hint the checks left in myCheckedPieces; after a shuffle this is the
          // move found in the planned board.
          AutomaticMove();
          lastTapTime = Time.time;
        }
        return;
      }
      // In manual play the hint appears after 5 s without a tap and the timer restarts, so a
      // running hint is not restarted.
      if ((Time.time - lastTapTime) > 5.0f && !isAnimating && !isWaitingContinue)
      {
        Debug.Log("CheckSwapable");
        StartAnimation();
        lastTapTime = Time.time;
      }
    }
    /// <summary>
    /// Used after skills and when hint pieces are not Ready; it drops the hint and runs the full
    /// no-move check.
    /// </summary>
    public void CheckSwapableImmidiately() {
      StopAnimation();
      StartCoroutine(WaitForCheckShuffle());
      Debug.Log("CheckSwapableImmidiately");
      lastTapTime = Time.time;
    }

    /// <summary>
    /// No yield comes before the checks, so StartCoroutine runs the whole check at once. Any normal
    /// move ends it; otherwise a power move also ends it, and only then is game over or a shuffle
    /// chosen.
    /// </summary>
    IEnumerator WaitForCheckShuffle(){
      getMapData();
      if (!PiecesChecker(true)) {
        // A pair of power pieces or a free rainbow piece is a move, so no shuffle is needed.
        if (CheckPowerPiece())
        {
          yield break;
        }
        // Fewer than two free runs makes the board count as unsolvable and ends the game, except
        // on evi stages, which always shuffle.
        if (!CheckPattern() && StageManager.CurStageType != StageManager.StageType.evi)
        {
          GameOverProcess.action.QuitGame();
          Debug.Log("GameOver!!!!!!!!!!");
          yield break;
        }
        else
        {
          Debug.Log("SetStateToCannotSwap");
          Shuffle();
        }
      }
    }

    /// <summary>
    /// Waits two seconds, then starts the hint.
    /// </summary>
    IEnumerator waitForShowSupport(){
      yield return new WaitForSeconds(2f);
      StartAnimation();
    }

    /// <summary>
    /// Waits two seconds, then restarts the idle timer.
    /// </summary>
    IEnumerator waitForSkillDone()
    {
      yield return new WaitForSeconds(2f);
      lastTapTime = Time.time;
    }

    /// <summary>
    /// Logs myPieceMap one line per j from 8 down to 0, so the second index grows upward in the
    /// output.
    /// </summary>
    void PrintMap(){
      string mapString = string.Empty;
      for(int j = 8; j >= 0; --j)
      {
        for(int i = 0; i < 9; ++i)
        {
          if (myPieceMap[i, j] == -1)
          {
            mapString += myPieceMap[i, j] + " ";
          }
          else
          {
            mapString += "  " + myPieceMap[i, j] + " ";
          }
        }
        mapString += "\n";
      }
      Debug.Log(mapString);
    }

    /// <summary>
    /// Rebuilds both grids from PieceManager; every check that reads myPieceMap or myWallMap must
    /// come after a call here to see the live board.
    /// </summary>
    void getMapData(){
      for(int i = 0; i < 81; ++i)
      {
        myPieceMap[i / 9, i % 9] = -1;
        myWallMap[i / 9, i % 9] = -1;
        if (PieceManager.PieceMap[i] != null)
        {
          int result = 0;
          int state = (int)PieceManager.PieceMap[i].State;
          // State 6 pieces keep their type but get the offsetNum code, so they can complete a
          // match but getTheDiffentPiece and getThePiecesList never choose them to move.
          if(state == 6){
            if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.aoyama) myPieceMap[i / 9, i % 9] = offsetNum;
            else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.seki) myPieceMap[i / 9, i % 9] = offsetNum + 1;
            else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.natsume) myPieceMap[i / 9, i % 9] = offsetNum + 2;
            else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.imaoji) myPieceMap[i / 9, i % 9] = offsetNum + 3;
            else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.watabe) myPieceMap[i / 9, i % 9] = offsetNum + 4;
            else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.yui) myPieceMap[i / 9, i % 9] = offsetNum + 5;
          }
          else if(!movableStates.TryGetValue(state.ToString(), out result)){
            // States outside movableStates count as empty for matching.
            myPieceMap[i / 9, i % 9] = -1;
          }
          else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.aoyama) myPieceMap[i / 9, i % 9] = 0;
          else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.seki) myPieceMap[i / 9, i % 9] = 1;
          else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.natsume) myPieceMap[i / 9, i % 9] = 2;
          else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.imaoji) myPieceMap[i / 9, i % 9] = 3;
          else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.watabe) myPieceMap[i / 9, i % 9] = 4;
          else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.yui) myPieceMap[i / 9, i % 9] = 5;
          else myPieceMap[i / 9, i % 9] = -2;
        }

        // Walls are read for every cell, including cells with no piece.
        if (GimmickManager.fixGimmicks[i].state == GimmickManager.FixGimmickState.wall)
        {
          myWallMap[i / 9, i % 9] = GimmickManager.fixGimmicks[i].Type;
        }
        else{
          myWallMap[i / 9, i % 9] = -1;
        }
      }
    }

    /// <summary>
    /// Tries the lines of three starting at i that run toward r+2 and toward c+2. Each line with
    /// exactly one odd piece gets up to two candidate swaps, and the one with more pieces becomes
    /// the hint. Returns true on the first line that gives a hint.
    /// </summary>
    bool onePieceChecker(int i)
    {
      int r = i / 9;
      int c = i % 9;
      if(myPieceMap[r, c] != -1)
      {
        int nextPos = 0;
        int[] result = {-1, -1, 0, 0, 0, 0, -1};
        for (int itor = 0; itor < 2; ++itor)
        {
          nextPos = 0;
          // itor 0 takes the cell two rows on, i + 18; itor 1 takes the cell two columns on, i +
          // 2. nextPos stays 0 when that line would leave the board.
          if (r < width - 2 && itor == 0)
          {
            nextPos = i + 2 * width;
          }
          if (c < height - 2 && itor == 1)
          {
            nextPos = i + 2;
          }
          // 0 is the marker for no line, since a real nextPos is always at least 2.
          if(nextPos == 0){
            continue;
          }
          result = getTheDiffentPiece(i, nextPos);
          if(result[0] == -1){
            continue;
          }
          // The two calls try the odd cell's neighbours in opposite orders, so they can return
          // different swaps for the same line.
          checkedPiece temp = getThePiecesList(result, i, itor, nextPos, 0);
          checkedPiece temp2 = getThePiecesList(result, i, itor, nextPos, 1);

          // Any old highlight is stopped before myCheckedPieces is replaced, so the stopped pieces
          // are the ones that were highlighted.
          StopAnimation();
          if(temp == null && temp2 != null){
            myCheckedPieces = temp2;
            return true;
          }
          else if(temp != null && temp2 == null){
            myCheckedPieces = temp;
            return true;
          }
          // When both orders give a swap the longer piece list wins, and a tie goes to the
          // reversed order, temp2.
          if(temp != null && temp2 != null){
            if(temp.pieces.Count > temp2.pieces.Count){
              myCheckedPieces = temp;
              return true;
            }
            myCheckedPieces = temp2;
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// result comes from getTheDiffentPiece. The first neighbour of the odd cell that has the
    /// reference type, can move, and has no wall facing the odd cell gives the swap. The method
    /// then counts the extra pieces that move would also clear.
    /// </summary>
    checkedPiece getThePiecesList(int[] result, int i, int itor, int nextPos, int flag){
      for(int j = 0; j < 4; ++j)
      {
        int index = j;
        // flag 1 walks the neighbour slots 3 down to 0, so the same line can give a different
        // first match.
        if(flag == 1) index = 3 - j;
        // A slot of 0 means that neighbour was excluded, is off the board or is behind a wall.
        if(result[2 + index] != 0){
          if(myPieceMap[result[2 + index] / 9, result[2 + index] % 9] > -1)
          {
            // The neighbour matches when it has the reference type, either plainly or through the
            // offsetNum pairing.
            if(myPieceMap[result[1] / 9, result[1] % 9] == myPieceMap[result[2 + index] / 9, result[2 + index] % 9] ||
              Mathf.Abs(myPieceMap[result[1] / 9, result[1] % 9] - myPieceMap[result[2 + index] / 9, result[2 + index] % 9]) == offsetNum){
              checkedPiece temp = new checkedPiece();
              // vec records the side the candidate came from: 0 is c+1, 1 is c-1, 2 is r-1, 3 is
              // r+1. A candidate wall on the side facing the odd cell blocks the swap, and
              // AutomaticMove uses vec to find the partner cell.
              if(index == 0) {
                if(myWallMap[result[2 + index] / 9, result[2 + index] % 9] == 4){
                  continue;
                }
                temp.vec = 0;
              }
              if(index == 1) {
                if(myWallMap[result[2 + index] / 9, result[2 + index] % 9] == 2){
                  continue;
                }
                temp.vec = 1;
              }
              if(index == 2) {
                if(myWallMap[result[2 + index] / 9, result[2 + index] % 9] == 1){
                  continue;
                }
                temp.vec = 2;
              }
              if(index == 3) {
                if(myWallMap[result[2 + index] / 9, result[2 + index] % 9] == 3){
                  continue;
                }

                temp.vec = 3;
              }
              // A state 6 candidate can complete a line but cannot move into it.
              if(myPieceMap[result[2 + index] / 9, result[2 + index] % 9] >= offsetNum){
                continue;
              }
              // The first three entries of pieces form the basic match; the scan below only
              // appends to it.
              checkedPieces[0] = result[1];
              checkedPieces[1] = result[2 + index];
              checkedPieces[2] = result[6];
              checkedPieces[3] = i;
              temp.pieces.Add(result[1]);
              temp.pieces.Add(result[2 + index]);
              temp.pieces.Add(result[6]);
              temp.checkBeginPos = i;
              // The plain code of the reference cell; the extension scans below compare against it
              // exactly, so state 6 pieces never extend a match.
              temp.targetType = myPieceMap[result[1] / 9, result[1] % 9];
              // The odd cell is where the candidate lands, and AutomaticMove swaps it with its
              // neighbour on the vec side.
              temp.moveTarget = result[0];
              // Each direction scans outward from the landing cell. For the line's own axis it
              // starts from the line's end cells, i and nextPos, so longer lines are counted.
              bool left = true;
              bool right = true;
              bool top = true;
              bool bottom = true;
              int leftStarter_0 = result[0] / 9;
              int leftStarter_1 = result[0] % 9;
              int rightStarter_0 = result[0] / 9;
              int rightStarter_1 = result[0] % 9;
              int topStarter_0 = result[0] / 9;
              int topStarter_1 = result[0] % 9;
              int bottomStarter_0 = result[0] / 9;
              int bottomStarter_1 = result[0] % 9;
              int[] topLeft = {-1, -1};
              int[] topRight = {-1, -1};
              int[] bottomLeft = {-1, -1};
              int[] bottomRight = {-1, -1};
              int leftCnt = 0;
              int rightCnt = 0;
              int topCnt = 0;
              int bottomCnt = 0;
              // The side the candidate came from is closed, so the candidate is not scanned and
              // counted again.
              if(index == 2)
              {
                left = false;
              }
              else if(index == 3)
              {
                right = false;
              }
              else if(index == 1)
              {
                bottom = false;
              }
              else if(index == 0)
              {
                top = false;
              }
              // Along the line axis each extra matching piece is added on its own. Across it the
              // scans stay at the landing cell.
              if (itor == 0)
              {
                leftStarter_0 = i / 9;
                leftStarter_1 = i % 9;
                rightStarter_0 = nextPos / 9;
                rightStarter_1 = nextPos % 9;
              }
              else if (itor == 1)
              {
                bottomStarter_0 = i / 9;
                bottomStarter_1 = i % 9;
                topStarter_0 = nextPos / 9;
                topStarter_1 = nextPos % 9;
              }
              // The four scans advance one step per pass until each hits the board edge, a wall,
              // an empty cell or another type.
              while (left || right || top || bottom)
              {
                if (left)
                {
                  // The scan stops at a wall on the cell's own outward side or, after the step, at
                  // a wall facing back on the new cell.
                  if ((leftStarter_0 == 0) || (myWallMap[leftStarter_0, leftStarter_1] == 3))
                  {
                    left = false;
                  }
                  else
                  {
                    leftStarter_0 -= 1;
                    if (myPieceMap[leftStarter_0, leftStarter_1] != -1 && (myWallMap[leftStarter_0, leftStarter_1] != 1))
                    {
                      if (myPieceMap[leftStarter_0, leftStarter_1] == temp.targetType)
                      {
                        if (itor == 0)
                        {
                          temp.pieces.Add(leftStarter_0 * 9 + leftStarter_1);
                        }
                        else
                        {
                          // Across the line a second match needs two pieces in a row, so they are
                          // only added once both are found; a single one is dropped.
                          topLeft[leftCnt] = leftStarter_0 * 9 + leftStarter_1;
                          leftCnt++;
                          if (leftCnt == 2)
                          {
                            temp.pieces.Add(topLeft[0]);
                            temp.pieces.Add(topLeft[1]);
                            left = false;
                          }
                        }
                      }
                      else
                      {
                        left = false;
                      }
                    }
                    else
                    {
                      left = false;
                    }
                  }
                }
                if (right)
                {
                  if ((rightStarter_0 == 8) || (myWallMap[rightStarter_0, rightStarter_1] == 1))
                  {
                    right = false;
                  }
                  else
                  {
                    rightStarter_0 += 1;
                    if (myPieceMap[rightStarter_0, rightStarter_1] != -1 && (myWallMap[rightStarter_0, rightStarter_1] != 3))
                    {
                      if (myPieceMap[rightStarter_0, rightStarter_1] == temp.targetType)
                      {
                        if (itor == 0)
                        {
                          temp.pieces.Add(rightStarter_0 * 9 + rightStarter_1);
                        }
                        else
                        {
                          bottomRight[rightCnt] = rightStarter_0 * 9 + rightStarter_1;
                          rightCnt++;
                          if (rightCnt == 2)
                          {
                            temp.pieces.Add(bottomRight[0]);
                            temp.pieces.Add(bottomRight[1]);
                            right = false;
                          }
                        }
                      }
                      else
                      {
                        right = false;
                      }
                    }
                    else
                    {
                      right = false;
                    }
                  }
                }
                if (top)
                {
                  if ((topStarter_1 == 8) || (myWallMap[topStarter_0, topStarter_1] == 2))
                  {
                    top = false;
                  }
                  else
                  {
                    topStarter_1 += 1;
                    if (myPieceMap[topStarter_0, topStarter_1] != -1 && (myWallMap[topStarter_0, topStarter_1] != 4))
                    {
                      if (myPieceMap[topStarter_0, topStarter_1] == temp.targetType)
                      {
                        if (itor == 1)
                        {
                          temp.pieces.Add(topStarter_0 * 9 + topStarter_1);
                        }
                        else
                        {
                          topRight[topCnt] = topStarter_0 * 9 + topStarter_1;
                          topCnt++;
                          if (topCnt == 2)
                          {
                            temp.pieces.Add(topRight[0]);
                            temp.pieces.Add(topRight[1]);
                            top = false;
                          }
                        }
                      }
                      else
                      {
                        top = false;
                      }
                    }
                    else
                    {
                      top = false;
                    }
                  }
                }
                if (bottom)
                {
                  if ((bottomStarter_1 == 0) || (myWallMap[bottomStarter_0, bottomStarter_1] == 4))
                  {
                    bottom = false;
                  }
                  else
                  {
                    bottomStarter_1 -= 1;
                    if (myPieceMap[bottomStarter_0, bottomStarter_1] != -1 && (myWallMap[bottomStarter_0, bottomStarter_1] != 2))
                    {
                      if (myPieceMap[bottomStarter_0, bottomStarter_1] == temp.targetType)
                      {
                        if (itor == 1)
                        {
                          temp.pieces.Add(bottomStarter_0 * 9 + bottomStarter_1);
                        }
                        else
                        {
                          bottomLeft[bottomCnt] = bottomStarter_0 * 9 + bottomStarter_1;
                          bottomCnt++;
                          if (bottomCnt == 2)
                          {
                            temp.pieces.Add(bottomLeft[0]);
                            temp.pieces.Add(bottomLeft[1]);
                            bottom = false;
                          }
                        }
                      }
                      else
                      {
                        bottom = false;
                      }
                    }
                    else
                    {
                      bottom = false;
                    }
                  }
                }
              }
              // Only the first working candidate is returned; remaining slots are not tried.
              return temp;
            }
          }
        }
      }
      // null means no neighbour slot gave a swap.
      return null;
    }

    /// <summary>
    /// Starts at a random cell and wraps, so repeated calls can give different hints. With rand =
    /// 70 it checks 70 to 80, then 0 to 69, and stops at the first hint.
    /// </summary>
    bool PiecesChecker(bool willClearMyPieceMap = false)
    {
      int mapSize = width * height;
      int rand = Random.Range(0, mapSize);
      for (int i = 0; i < mapSize; ++i)
      {
        if(onePieceChecker((i + rand) % mapSize)){
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Looks at the three cells firstId, the middle and lastId. When exactly two match it returns
    /// {odd cell, a matching cell, four neighbour slots of the odd cell, the other matching cell}.
    /// A first entry of -1 means no usable pattern.
    /// </summary>
    int[] getTheDiffentPiece(int firstId, int lastId)
    {
      int[] result = {-1, -1, 0, 0, 0, 0, -1};
      int[] result2 = {-1, -1, 0, 0, 0, 0, -1};
      // Both ends lie on one line two steps apart, so the average is the middle cell: 10 and 28
      // give 19.
      int midId = (lastId + firstId) / 2;
      if(myPieceMap[firstId / 9, firstId % 9] == -1 ||
        myPieceMap[midId / 9, midId % 9] == -1 ||
        myPieceMap[lastId / 9, lastId % 9] == -1){
          return result2;
        }
      int itor = -1;
      int firstPiece = myPieceMap[firstId / 9, firstId % 9];
      int midPiece = myPieceMap[midId / 9, midId % 9];
      int lastPiece = myPieceMap[lastId / 9, lastId % 9];
      // itor names the odd cell: 2 is lastId, 1 is the middle, 0 is firstId. Codes equal or
      // exactly offsetNum apart count as the same type.
      if(firstPiece == midPiece || Mathf.Abs(firstPiece - midPiece) == offsetNum){
        itor = 2;
      }
      else if(firstPiece == lastPiece || Mathf.Abs(firstPiece - lastPiece) == offsetNum)
      {
        itor = 1;
      }
      else if(midPiece == lastPiece || Mathf.Abs(midPiece - lastPiece) == offsetNum)
      {
        itor = 0;
      }
      else{
        return result2;
      }
      bool plus_one = false;
      // A difference that is a multiple of 9 means the line runs along r, the first grid index.
      if((lastId - firstId) % 9 == 0)
      {
        plus_one = true;
      }
      // Flags of 1 mark neighbour slots to try, in the order c+1, c-1, r-1, r+1. Slots pointing
      // back into the line are 0: an odd first cell on an r line skips r+1, its middle cell.
      switch (itor)
      {
        case 0:
          // A -2 (unknown type) reference cell cannot anchor a match.
          if(myPieceMap[midId / 9, midId % 9] == -2){
            return result2;
          }
          if(plus_one){
            result = new int[]{firstId, midId, 1, 1, 1, 0, lastId};
          }
          else{
            result = new int[]{firstId, midId, 0, 1, 1, 1, lastId};
          }
          break;
        case 1:
          if(myPieceMap[firstId / 9, firstId % 9] == -2){
            return result2;
          }
          if(plus_one){
            result = new int[]{midId, firstId, 1, 1, 0, 0, lastId};
          }
          else{
            result = new int[]{midId, firstId, 0, 0, 1, 1, lastId};
          }
          break;
        case 2:
          if(myPieceMap[firstId / 9, firstId % 9] == -2){
            return result2;
          }
          if(plus_one){
            result = new int[]{lastId, firstId, 1, 1, 0, 1, midId};
          }
          else{
            result = new int[]{lastId, firstId, 1, 0, 1, 1, midId};
          }
          break;
        default:
          break;
      }
      // A state 6 piece cannot be the one that moves.
      if(myPieceMap[result[0] / 9, result[0] % 9] >= offsetNum){
        return result2;
      }
      // Each flag becomes the neighbour index or 0 when it is off the board or a wall on the odd
      // cell blocks that side. For an odd cell 40 (r 4, c 4) with no walls, slot 2 becomes 41 and
      // slot 5 becomes 49.
      int tempY = result[0] / 9;
      int tempX = result[0] % 9;
      if((tempX + 1 < height) && (result[2] == 1)){
        if(myWallMap[tempY, tempX] == 2){
          result[2] = 0;
        }
        else{
          result[2] = result[0] + 1;
        }
      }
      else{
        result[2] = 0;
      }
      if((tempX - 1 >= 0) && (result[3] == 1)){
        if(myWallMap[tempY, tempX] == 4){
          result[3] = 0;
        }
        else{
          result[3] = result[0] - 1;
        }
      }
      else{
        result[3] = 0;
      }
      if((tempY - 1 >= 0) && (result[4] == 1)){
        if(myWallMap[tempY, tempX] == 3){
          result[4] = 0;
        }
        else{
          result[4] = result[0] - width;
        }
      }
      else{
        result[4] = 0;
      }
      if((tempY + 1 < width) && (result[5] == 1)){
        if(myWallMap[tempY, tempX] == 1){
          result[5] = 0;
        }
        else{
          result[5] = result[0] + width;
        }
      }
      else{
        result[5] = 0;
      }
      return result;
    }

    /// <summary>
    /// Returns after changing one piece, so repeated calls are needed to clear every ready-made
    /// line. Only pieces in state 0 are changed, to the next type in the cycle.
    /// </summary>
    public bool CheckRulePiece()
    {
      Debug.Log("PieceCheck");
      bool flag = false;

      for (int i = 0; i < 81; ++i)
      {
        int r = i / 9, c = i % 9;
        flag = false;
        Piece tempPiece = PieceManager.PieceMap[i];
        // Six layouts are tested: the piece at either end or in the middle of a three along r and
        // along c. Neighbours match on Type alone, whatever their state.
        if (tempPiece != null && (int)tempPiece.State == 0)
        {
          //2つ先まで3つつながった瞬間を認識
          if (r + 2 < width)
          {
            // Neighbours are read by r * width + c, the same layout as the r = i / 9 split.
            Piece otherPiece = PieceManager.PieceMap[(r + 1) * width + c];
            Piece otherPiece2 = PieceManager.PieceMap[(r + 2) * width + c];
            //隣りはちゃんと存在するか
            if (otherPiece != null && otherPiece2 != null
             && otherPiece.Type == tempPiece.Type
             && otherPiece2.Type == tempPiece.Type)
            {
              flag = true;
            }
          }

          if (r + 1 < width && r - 1 >= 0)
          {
            Piece otherPiece = PieceManager.PieceMap[(r + 1) * width + c];
            Piece otherPiece2 = PieceManager.PieceMap[(r - 1) * width + c];
            if (otherPiece != null && otherPiece2 != null
             && otherPiece.Type == tempPiece.Type
             && otherPiece2.Type == tempPiece.Type)
            {
              flag = true;
            }
          }

          if (r - 2 >= 0)
          {
            Piece otherPiece = PieceManager.PieceMap[(r - 1) * width + c];
            Piece otherPiece2 = PieceManager.PieceMap[(r - 2) * width + c];
            if (otherPiece != null && otherPiece2 != null
             && otherPiece.Type == tempPiece.Type
             && otherPiece2.Type == tempPiece.Type)
            {
              flag = true;
            }
          }

          //(+1, 0)と(+2, 0)、(-1, 0)と(-2, 0)、(+1, 0)と(-1, 0)
          if (c + 2 < height)
          {
            Piece otherPiece = PieceManager.PieceMap[(r) * width + c + 1];
            Piece otherPiece2 = PieceManager.PieceMap[(r) * width + c + 2];

            if (otherPiece != null && otherPiece2 != null
             && otherPiece.Type == tempPiece.Type
             && otherPiece2.Type == tempPiece.Type)
            {
              flag = true;
            }
          }

          if (c + 1 < height && c - 1 >= 0)
          {
            Piece otherPiece = PieceManager.PieceMap[(r) * width + c + 1];
            Piece otherPiece2 = PieceManager.PieceMap[(r) * width + c - 1];
            if (otherPiece != null && otherPiece2 != null
             && otherPiece.Type == tempPiece.Type
             && otherPiece2.Type == tempPiece.Type)
            {
              flag = true;
            }
          }

          if (c - 2 >= 0)
          {
            Piece otherPiece = PieceManager.PieceMap[(r) * width + c - 1];
            Piece otherPiece2 = PieceManager.PieceMap[(r) * width + c - 2];
            if (otherPiece != null && otherPiece2 != null
             && otherPiece.Type == tempPiece.Type
             && otherPiece2.Type == tempPiece.Type)
            {
              flag = true;
            }
          }

          // GetNewPiece gives the next type id, so a seki in a line becomes natsume, or wraps to
          // aoyama at PieceLimit.
          if (flag)
          {
            int type = GetNewPiece((int)tempPiece.Type);
            tempPiece.ChangeState(PieceManager.PieceState.normal, (PieceManager.PieceType)type);
            Debug.Log(tempPiece.Type);
            return true;
          }
        }
      }
      return false;
    }
  
    /// <summary>
    /// One hint: the cell the search started from, the cells to highlight, the reference code, the
    /// landing cell and the swap side. -1 marks unset fields, and power hints set only the first
    /// two.
    /// </summary>
    class checkedPiece
    {
      public int checkBeginPos;
      public List<int> pieces;
      public int targetType;
      public int moveTarget;
      public int vec;
      public checkedPiece() {
        checkBeginPos = -1;
        pieces = new List<int>();
        targetType = -1;
        moveTarget = -1;
        vec = -1;
      }
    }

    /// <summary>
    /// Counts cells whose next two cells along r or along c both hold pieces in state 0; each run
    /// counts once. At least two runs means a shuffle is worth trying; fewer makes
    /// WaitForCheckShuffle end the game.
    /// </summary>
    bool CheckPattern(){
      // 列挙可能数の初期化
      patternAvailablePosList = new List<int[]>();
      int availableCount = 0;

      for(int i = 0; i < width * height; ++i)
      {
        if(PieceManager.PieceMap[i] == null){
          continue;
        }
        // Same usable-piece filter as the shuffle, except sle pieces are also skipped as run
        // starts.
        if(((int)PieceManager.PieceMap[i].State > 7 && PieceManager.PieceMap[i].State != PieceManager.PieceState.drunk_Piece) ||
          PieceManager.PieceMap[i].State == PieceManager.PieceState.sle){
          continue;
        }

        int[] availablePiece = {-1, -1, -1};
        int r = i / 9, c = i % 9;
        // 調査するピースの位置
        int nextPos = 0;
        int yCount = 0, xCount = 0;
        // Each inner break leaves only the inner loop, so a failed r run still lets the c run be
        // counted.
        for (int outer = 0; outer < 2; ++outer)
        {
          for (int inner = 0; inner < 2; ++inner)
          {
            if (outer == 0)
            {
              // 右端からさらに右に２つ以上移動することができなかったら返す
              if (r > width - 3) break;
              // ループによって右に１マスまたは２マス移動させる
              nextPos = i + 9 * (inner + 1);
            }
            else
            {
              // 下端からさらに下に２つ以上移動することができなかったら返す
              if (c > height - 3) break;
              // ループによって下に１マスまたは２マス移動させる
              nextPos = i + (inner + 1);
            }
            // 配列外を取得しようとしていないか確認と移動したい場所に牌が存在するか確認
            if (PieceManager.PieceMap[nextPos] == null || PieceManager.PieceMap[nextPos].State != 0) break;
            if (outer == 0) ++yCount;
            else ++xCount;
          }
        }

        // 右に２マス見て色が入れ替わるパターンを見つけたことを記録
        if (yCount == 2)
        {
          // Slot 2 flags an r run and slot 1 a c run; a cell with both is listed once with both
          // flags.
          ++availableCount;
          availablePiece = new int[]{i, availablePiece[1], 1};
        }
        // 下に２マス見て色が入れ替わるパターンを見つけたことを記録
        if (xCount == 2)
        {
          ++availableCount;
          availablePiece = new int[]{i, 1, availablePiece[2]};
        }
        // 今の位置から右にも下にも動かすことができるパターンじゃないか確認
        if (availablePiece[1] == 1 || availablePiece[2] == 1)
        {
          patternAvailablePosList.Add(availablePiece);
        }
      }
      // A single run is not enough; two are needed to return true.
      if (availableCount < 2)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Plans one random arrangement in myPieceMap and leaves checking it for a move to the Shuffle
    /// loop. sle pieces keep their type, and most ready-made lines of three are broken.
    /// </summary>
    void FixPiecesSmartly()
    {
      noLoop++;
      Debug.Log("FixPiecesSmartly2!!!");
      for (int i = 0; i < 81; ++i)
      {
        myPieceMap[i / 9, i % 9] = -1;
        if (PieceManager.PieceMap[i] == null) continue;
        // Pieces in states above 7 other than drunk_Piece, and rainbow pieces, stay out of the
        // plan.
        if(((int)PieceManager.PieceMap[i].State > 7 && PieceManager.PieceMap[i].State != PieceManager.PieceState.drunk_Piece) || PieceManager.PieceMap[i].State == PieceManager.PieceState.rainbow){
          continue;
        }

        // ピースの番号をランダムで初期化していく
        int typeID = Random.Range(0, StageManager.PieceLimit);
        // Fixed sle pieces enter with their real type so lines through them are still detected.
        if (PieceManager.PieceMap[i].State != PieceManager.PieceState.sle) myPieceMap[i / 9, i % 9] = typeID;
        else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.aoyama) myPieceMap[i / 9, i % 9] = 0;
        else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.seki) myPieceMap[i / 9, i % 9] = 1;
        else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.natsume) myPieceMap[i / 9, i % 9] = 2;
        else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.imaoji) myPieceMap[i / 9, i % 9] = 3;
        else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.watabe) myPieceMap[i / 9, i % 9] = 4;
        else if(PieceManager.PieceMap[i].Type == PieceManager.PieceType.yui) myPieceMap[i / 9, i % 9] = 5;
      }

      // Walks forward and compares each cell with the two before it on each axis, so a run is
      // broken at its third cell.
      for (int i = 0; i < 81; ++i)
      {
        int r = i / 9, c = i % 9;
        if (myPieceMap[r, c] == -1) continue;
        int[] piecesPos = {-1, -1};
        List<int> curTypeIDCollector = new List<int>(typeIDCollector);
        // Keeps ids 0 to PieceLimit - 1: PieceLimit 4 leaves {0, 1, 2, 3}. PieceLimit must not
        // exceed the six ids.
        curTypeIDCollector.RemoveRange(StageManager.PieceLimit, typeIDCollector.Count - StageManager.PieceLimit);
        for (int itor = 0; itor < 2; ++itor){
          // 調査するピースの位置
          Vector2 compensation;
          int threeVal = -1;
          if (itor == 0)
          {
            if (r < 2)
            {
              continue;
            }
            compensation = new Vector2(1, 0);
          }
          else
          {
            if (c < 2)
            {
              continue;
            }
            compensation = new Vector2(0, 1);
          }
          // The dot product picks the offsets: (1,0) gives i-9 and i-18 on r, (0,1) gives i-1 and
          // i-2 on c.
          piecesPos = new int[]{(int)Vector2.Dot(compensation, new Vector2(-9, -1)) + i, (int)Vector2.Dot(compensation, new Vector2(-18, -2)) + i};
          // 巡回可能になるか判断するために多次元配列外を見ようとしていないかと調査するピースの番号が一致するか確認
          if (myPieceMap[piecesPos[0] / 9, piecesPos[0] % 9] == -1 ||
              myPieceMap[piecesPos[1] / 9, piecesPos[1] % 9] == -1) continue;
          if (myPieceMap[piecesPos[0] / 9, piecesPos[0] % 9] == myPieceMap[piecesPos[1] / 9, piecesPos[1] % 9]
              && myPieceMap[piecesPos[0] / 9, piecesPos[0] % 9] == myPieceMap[r, c])
          {
              // The repeated type is removed from this cell's choices. The removal carries into
              // the second axis, so a cell in two lines avoids both types.
              curTypeIDCollector.Remove(myPieceMap[r, c]);
              threeVal++;
          }
          // 3つ以上ピースが連続して調査するピースの番号が一致しているときは、バックアップにセットしておいた列挙可能なピースを
          // 挿し込む
          if (threeVal >= 0)
          {
            // 列挙可能なピースの中からパズルンの種類が多すぎるとき用にランダムでパズルンを選ぶ
            int rand = Random.Range(0, curTypeIDCollector.Count);
            int availableTypeID = curTypeIDCollector[rand];
            // The new type goes to the first of this cell, r or c minus one, then minus two that
            // is not sle, since sle pieces must keep their type.
            if (PieceManager.PieceMap[i].State != PieceManager.PieceState.sle)
            {
              myPieceMap[r, c] = availableTypeID;
            }
            else if (PieceManager.PieceMap[piecesPos[0]].State != PieceManager.PieceState.sle)
            {
              myPieceMap[piecesPos[0] / 9, piecesPos[0] % 9] = availableTypeID;
            }
            else if (PieceManager.PieceMap[piecesPos[1]].State != PieceManager.PieceState.sle)
            {
              myPieceMap[piecesPos[1] / 9, piecesPos[1] % 9] = availableTypeID;
            }
          }
        }
      }
      // sle cells go back to -1 so the change coroutines skip them; PiecesChecker also treats them
      // as empty.
      for (int i = 0; i < 81; ++i)
      {
        if(PieceManager.PieceMap[i] == null) continue;
        if((int)PieceManager.PieceMap[i].State > 7 && PieceManager.PieceMap[i].State != PieceManager.PieceState.drunk_Piece){
          continue;
        }
        if(PieceManager.PieceMap[i].State == PieceManager.PieceState.sle){
          myPieceMap[i / 9, i % 9] = -1;
        }
      }
    }
    /// <summary>
    /// Always restarts the idle timer. Each highlighted index must still hold a piece when the
    /// highlight is stopped.
    /// </summary>
    public void StopAnimation(){
      lastTapTime = Time.time;
      if(isAnimating){
        for(int i = 0; i < myCheckedPieces.pieces.Count; i++){
          Piece piece = PieceManager.PieceMap[myCheckedPieces.pieces[i]];
          piece.CheckedAnimationStop();
        }
        isAnimating = false;
      }
    }
    /// <summary>
    /// An old hint is checked again against the live board first, and the board is shuffled if no
    /// move is left.
    /// </summary>
    public void StartAnimation(){
      if(isAnimating == false){
        if (myCheckedPieces.checkBeginPos != -1)
        {
          getMapData();
          if (!onePieceChecker(myCheckedPieces.checkBeginPos) && !CheckOnePowerPiece(myCheckedPieces.checkBeginPos) && !PiecesChecker() && !CheckPowerPiece()) {
            Shuffle();
          }
        }
        // An empty hint list still marks the hint as running, so it is not retried until
        // StopAnimation.
        for(int i = 0; i < myCheckedPieces.pieces.Count; i++){
          Piece piece = PieceManager.PieceMap[myCheckedPieces.pieces[i]];
          piece.CheckedAnimation();
        }
        isAnimating = true;
      }
    }
    /// <summary>
    /// Makes the hint move for automatic play. Power pieces are fired directly; a normal hint is
    /// swapped only when every hint piece is Ready, otherwise the board is rechecked.
    /// </summary>
    void AutomaticMove(){
      if (myCheckedPieces.pieces.Count == 0) return;
      Piece piece = PieceManager.PieceMap[myCheckedPieces.pieces[0]];
      // パワーピースだったら入れ替わりは自動判定じゃなくて直接パワーの効果発動
      if(piece.powerType == PieceManager.PowerType.rainbow){
        piece.myCollider.enabled = false;
        // The collider is turned off before firing so the piece is not tapped again.
        PieceManager.action.PowerProcess(piece.powerType, piece.Position, (PieceManager.PieceType)Random.Range(0, 6), false);
        return;
      }
      if(piece.powerType > 0) {
        piece.myCollider.enabled = false;
        PieceManager.action.PowerProcess(piece.powerType, piece.Position, piece.Type, false);
        return;
      }
      bool state = true;
      for (int i = 0; i < myCheckedPieces.pieces.Count; ++i)
      {
        if (PieceManager.PieceMap[myCheckedPieces.pieces[i]].situation != PieceManager.PieceSituation.Ready) state = false;
      }
      if (!state)
      {
        CheckSwapableImmidiately();
        return;
      }
      Piece piece1 = PieceManager.PieceMap[myCheckedPieces.pieces[0]];
      Piece piece2 = piece;

      piece1 = PieceManager.PieceMap[myCheckedPieces.moveTarget];
      int piece2Pos = 0;
      // vec selects the landing cell's neighbour: 0 is +1, 1 is -1, 2 is -9, 3 is +9, matching the
      // slots getTheDiffentPiece filled.
      switch (myCheckedPieces.vec)
      {
        case 0:
          piece2Pos = myCheckedPieces.moveTarget + 1;
          break;
        case 1:
          piece2Pos = myCheckedPieces.moveTarget - 1;
          break;
        case 2:
          piece2Pos = myCheckedPieces.moveTarget - 9;
          break;
        case 3:
          piece2Pos = myCheckedPieces.moveTarget + 9;
          break;
        default:
          break;
      }
      piece2 = PieceManager.PieceMap[piece2Pos];
      GameObject go = piece1.gameObject;
      GameObject go2 = piece2.gameObject;
      // The landing cell and its neighbour are handed to PieceManager.RuleChecker as game objects.
      PieceManager.action.RuleChecker(go, go2);
    }
    /// <summary>
    /// Applies the plan one cell every 0.03 s, so a full board takes about 81 × 0.03 ≈ 2.4 s. After
    /// 1.2 s more it hides the overlay, resumes play and rechecks every piece for matches.
    /// </summary>
    IEnumerator changePiecesAuto() {
      for(int i = 0; i < 81; ++i){
        int r = i / 9, c = i % 9;
        if(myPieceMap[r, c] == -1){
          continue;
        }
        yield return new WaitForSeconds(0.03f);
         if (PieceManager.PieceMap[i] != null)
        {
          // States 4 and 6 and the excluded high states keep their type even when the plan has a
          // value for them.
          if (((int)PieceManager.PieceMap[i].State > 7 && PieceManager.PieceMap[i].State != PieceManager.PieceState.drunk_Piece) ||
          (int)PieceManager.PieceMap[i].State == 6 || (int)PieceManager.PieceMap[i].State == 4) continue;
          // The plan's id indexes typeCollection, so planned values must be 0 to 5.
          PieceManager.PieceMap[i].ChangeState(typeCollection[myPieceMap[r, c]], 1);
          PieceManager.PieceMap[i].StartChangeAnimation();
        }
      }

      yield return new WaitForSeconds(1.2f);
      shuffelImage.enabled = false;
      shuffelBackGround.enabled = false;
      GameManager.SetState(GameState.Playing);
      // Runs after the state is back to Playing so the rule checks act on the new types.
      for(int i = 0; i < 81; ++i){
        if(PieceManager.PieceMap[i] != null){
          PieceManager.PieceMap[i].RuleCheck();
        }
      }
    }
    // 自動で入れ替わるアニメーションを走らせる
    void PiecesChangeAnimation()
    {
      // Started by method name, so StopCoroutine can stop it by the same name.
      StartCoroutine("changePiecesAuto");
    }
    void PiecesChangeAnimationForSkill(bool pumpkin = false)
    {
      StartCoroutine(changePiecesAutoForSkill(pumpkin));
    }

    /// <summary>
    /// Same changes as changePiecesAuto, but it keeps neither the overlay nor the game state and
    /// reports finishing through IsShuffling.
    /// </summary>
    IEnumerator changePiecesAutoForSkill(bool pumpkin = false) {
      for(int i = 0; i < 81; ++i){
        int r = i / 9, c = i % 9;
        if(myPieceMap[r, c] == -1){
          continue;
        }
        // pumpkin changes one cell per frame instead of one every 0.03 s.
        if(pumpkin){
          yield return null;
        } else {
          yield return new WaitForSeconds(0.03f);
        }
         if (PieceManager.PieceMap[i] != null)
        {
          if (((int)PieceManager.PieceMap[i].State > 7 && PieceManager.PieceMap[i].State != PieceManager.PieceState.drunk_Piece) ||
          (int)PieceManager.PieceMap[i].State == 6 || (int)PieceManager.PieceMap[i].State == 4) continue;
          PieceManager.PieceMap[i].ChangeState(typeCollection[myPieceMap[r, c]], 1);
          PieceManager.PieceMap[i].StartChangeAnimation();
        }
      }
      for(int i = 0; i < 81; ++i){
        if(PieceManager.PieceMap[i] != null){
          PieceManager.PieceMap[i].RuleCheck();
        }
      }
      IsShuffling = true;
    }
    // シャッフル起動用のキー
    void Update()
    {
      if (Input.GetKeyDown(KeyCode.W))
      {
        Shuffle();
      }
    }

    /// <summary>
    /// Always clears the current hint first. A rainbow at i counts when any neighbour is movable,
    /// not sle and has no wall between them. Another power piece needs an adjacent power piece,
    /// tried in the order r+1, r-1, c+1, c-1.
    /// </summary>
    bool CheckOnePowerPiece(int i) {
      int r = i / 9, c = i % 9;
      myCheckedPieces = new checkedPiece();

      Piece tempPiece = PieceManager.PieceMap[i];
      if (tempPiece != null && (int)tempPiece.powerType > 0)
      {
        if (tempPiece.powerType == PieceManager.PowerType.rainbow) {
          bool dataAvailable = false;
          // 右チェック
          if (r + 1 < width && PieceManager.PieceMap[(r + 1) * width + c] != null) {
            // A neighbour state must be 7 or lower, or drunk_Piece, for the rainbow to swap with
            // it.
            if ((int)PieceManager.PieceMap[(r + 1) * width + c].State <= 7 || PieceManager.PieceMap[(r + 1) * width + c].State == PieceManager.PieceState.drunk_Piece) {
              if (PieceManager.PieceMap[(r + 1) * width + c].State != PieceManager.PieceState.sle &&
              myWallMap[r, c] != 1 && myWallMap[r + 1, c] != 3) {
                dataAvailable = true;
              }
            }
          }
          // 左チェック
          if (r - 1 >= 0 && PieceManager.PieceMap[(r - 1) * width + c] != null) {
            if ((int)PieceManager.PieceMap[(r - 1) * width + c].State <= 7 || PieceManager.PieceMap[(r - 1) * width + c].State == PieceManager.PieceState.drunk_Piece) {
              if (PieceManager.PieceMap[(r - 1) * width + c].State != PieceManager.PieceState.sle &&
              myWallMap[r, c] != 3 && myWallMap[r - 1, c] != 1) {
                dataAvailable = true;
              }
            }
          }
          // 上チェック
          if (c + 1 < height && PieceManager.PieceMap[r * width + c + 1] != null) {
            if ((int)PieceManager.PieceMap[r * width + c + 1].State <= 7 || PieceManager.PieceMap[r * width + c + 1].State == PieceManager.PieceState.drunk_Piece) {
              if (PieceManager.PieceMap[r * width + c + 1].State != PieceManager.PieceState.sle &&
              myWallMap[r, c] != 2 && myWallMap[r, c + 1] != 4) {
                dataAvailable = true;
              }
            }
          }
          // 下チェック
          if (c - 1 >= 0 && PieceManager.PieceMap[r * width + c - 1] != null) {
            if ((int)PieceManager.PieceMap[r * width + c - 1].State <= 7 || PieceManager.PieceMap[r * width + c - 1].State == PieceManager.PieceState.drunk_Piece) {
              if (PieceManager.PieceMap[r * width + c - 1].State != PieceManager.PieceState.sle &&
              myWallMap[r, c] != 4 && myWallMap[r, c - 1] != 2) {
                dataAvailable = true;
              }
            }
          }
          // レインボーはどの方向にもあったらtrue
          if (!dataAvailable) {
            return false;
          }
          // A rainbow hint highlights only itself; AutomaticMove fires it without needing a
          // partner.
          myCheckedPieces.checkBeginPos = i;
          myCheckedPieces.pieces.Add(i);
          checkedPieces[0] = i;
          checkedPieces[1] = -1;
          checkedPieces[2] = -1;
          checkedPieces[3] = i;
          return true;
        }
        // 右チェック
        if (r + 1 < width) {
          Piece otherPiece = PieceManager.PieceMap[(r + 1) * width + c];
          if (otherPiece != null && otherPiece.powerType > 0) {
            //右と左の間に壁があったら
            if (myWallMap[r, c] == 1 || myWallMap[r + 1, c] == 3) {
              // The first power neighbour found decides: a wall between them returns false without
              // trying the remaining directions.
              return false;
            }
            myCheckedPieces.checkBeginPos = i;
            myCheckedPieces.pieces.Add(i);
            myCheckedPieces.pieces.Add((r + 1) * width + c);
            checkedPieces[0] = i;
            checkedPieces[1] = (r + 1) * width + c;
            checkedPieces[2] = -1;
            checkedPieces[3] = i;
            return true;
          }
        }
        // 左チェック
        if (r - 1 >= 0) {
          Piece otherPiece = PieceManager.PieceMap[(r - 1) * width + c];
          if (otherPiece != null && otherPiece.powerType > 0) {
            //右と左の間に壁があったら
            if (myWallMap[r, c] == 3 || myWallMap[r - 1, c] == 1) {
              return false;
            }
            myCheckedPieces.checkBeginPos = i;
            myCheckedPieces.pieces.Add(i);
            myCheckedPieces.pieces.Add((r - 1) * width + c);
            checkedPieces[0] = i;
            checkedPieces[1] = (r - 1) * width + c;
            checkedPieces[2] = -1;
            checkedPieces[3] = i;
            return true;
          }
        }
        // 上チェック
        if (c + 1 < height) {
          Piece otherPiece = PieceManager.PieceMap[r * width + c + 1];
          if (otherPiece != null && otherPiece.powerType > 0) {
            // 上と下の間に壁があったら
            if (myWallMap[r, c] == 2 || myWallMap[r, c + 1] == 4) {
              return false;
            }
            myCheckedPieces.checkBeginPos = i;
            myCheckedPieces.pieces.Add(i);
            myCheckedPieces.pieces.Add(r * width + c + 1);
            checkedPieces[0] = i;
            checkedPieces[1] = r * width + c + 1;
            checkedPieces[2] = -1;
            checkedPieces[3] = i;
            return true;
          }
        }
        // 下チェック
        if (c - 1 >= 0) {
          Piece otherPiece = PieceManager.PieceMap[r * width + c - 1];
          if (otherPiece != null && otherPiece.powerType > 0) {
            // 上と下の間に壁があったら
            if (myWallMap[r, c] == 4 || myWallMap[r, c - 1] == 2) {
              return false;
            }
            myCheckedPieces.checkBeginPos = i;
            myCheckedPieces.pieces.Add(i);
            myCheckedPieces.pieces.Add(r * width + c - 1);
            checkedPieces[0] = i;
            checkedPieces[1] = r * width + c - 1;
            checkedPieces[2] = -1;
            checkedPieces[3] = i;
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Scans cells in index order; because each call clears myCheckedPieces, a false result leaves
    /// the hint empty.
    /// </summary>
    public bool CheckPowerPiece()
    {
      for (int i = 0; i < 81; ++i)
      {
        if (CheckOnePowerPiece(i)) return true;
      }
      return false;
    }
    /// <summary>
    /// Next type id in a cycle of PieceLimit types: with PieceLimit 5, 2 gives 3 and 4 wraps to 0.
    /// </summary>
    private int GetNewPiece(int type)
    {
      if(type + 1 == StageManager.PieceLimit) return 0;
      return type + 1;
    }
  }
}
