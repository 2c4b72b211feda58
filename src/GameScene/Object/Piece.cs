/*
 * Runs one reusable board piece in a match puzzle. It loads a data record into itself, builds a
 * behaviour object (theOne) for that kind of piece, and passes game events on to it. ChooseClass
 * has to run before almost anything else: it calls SetData and then creates theOne, and most later
 * methods either forward to theOne or skip when it is null. Falling works as a path of cells.
 * PieceDrop gets the path from findNewListPosition, claims the end cell in PieceManager.PieceMap
 * and runs moveFromList, which re-enters PieceDrop until nothing remains below and the piece lands
 * in FinishMove. Removal runs through ScaleAndDestroy or the target checks into Delete, which
 * clears the map, parks the object and adds it to PieceManager.action.PieceBox.
 */
using DG.Tweening;
using GameScene.Manager;
using GameScene.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Object
{
    /// <summary>
    /// One instance is reused for many pieces over a game. Delete parks it and ChooseClass reloads
    /// it, so any field that SetData does not reset carries over from the previous use. Examples
    /// are targetVal, speed, LastPos and pieceId.
    /// </summary>
    public class Piece : Grid
    {
        /// <summary>
        /// Counter shared by every piece. Each Awake takes the current value for its pieceId and
        /// then increments it, so ids are distinct only until ResetPieceNum sets the counter back
        /// to zero.
        /// </summary>
        private static int NumofPiece;
        /// <summary>
        /// Set once in Awake and kept across pool reuse. RemoveFromList finds this piece in
        /// PieceMap by comparing this string.
        /// </summary>
        public string pieceId;
        /// <summary>
        /// Behaviour object picked in ChooseClass. Delete sets it to null, so the forwarding
        /// methods below check it before every call.
        /// </summary>
        public PieceCore theOne;

        //探索テストの結果リストの再利用用。本来はローカル変数で十分できるが、GC嫌いの男の意地
        private List<Vector3> listTmp = new List<Vector3>();

        /// <summary>
        /// Multiplier on the vertical step in moveFromList. IncreaseSpeed overwrites it with a
        /// rising series each time a new fall starts.
        /// </summary>
        public float speed = 0.1f;
        public GameManager.TargetScore targetScore;
        public SpriteRenderer render;
        public Animation anim;
        public Animator animator;
        public ParticleSystem particle;
        public Collider2D MyColl;
        public BossJump bossChild;
        public Collider2D myCollider
        {
            get
            {
                return MyColl;
            }
        }

        public BossJump BossChild
        {
            get
            {
                return bossChild;
            }
            set
            {
            }
        }

        public Sprite[] mySprites;

        /// <summary>
        /// Holds the same list object as listTmp, not a copy. The next path search clears it, which
        /// is why moveFromList copies it before walking it.
        /// </summary>
        private List<Vector3> moveListPos;

        public bool pppppppp;

        public PieceManager.PieceClass pieceClass;

        public PieceManager.PieceState state;

        public PieceManager.PieceType type;

        public PieceManager.PowerType powerType;

        public PieceManager.PieceSituation situation;

        public string GetPieceUniqueId
        {
            get
            {
                return pieceId;
            }
        }

        public int hp;

        public int id;

        public string systemName;

        public string className;

        public string[] audioName;

        public int[] pa;

        public int[] tg;

        public int acquisition;

        public Vector3 Position
        {
            get
            {
                return transform.localPosition;
            }
            set
            {
                transform.localPosition = value;
            }
        }

        public PieceManager.PieceState State
        {
            get
            {
                return state;
            }
        }

        public PieceManager.PieceType Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// NonSerialized, so an inspector value is never loaded and each piece starts at 60.
        /// ScaleAndDestroy passes it to GameManager.action.PuzzleScore for gimmick pieces.
        /// </summary>
        [System.NonSerialized]
        public int score = 60;

        public bool move;
        /// <summary>
        /// Loaded from data.Drop. When false, PieceDrop returns at once, so the piece never falls.
        /// CheckFixGimmick can set it to true for a warp.
        /// </summary>
        public bool drop;
        public bool match;
        public bool isBoss;
        public bool isFriend;
        /// <summary>
        /// Gates Update, the ChangeState overloads, coroutine starts and the move coroutine. Delete
        /// clears it.
        /// </summary>
        public bool pieceActive;
        /// <summary>
        /// Marks a piece already handed to Delete or ReGroup. A second Delete call on a dead piece
        /// only requests a board drop.
        /// </summary>
        public bool dead;

        public int limit;

        /// <summary>
        /// Set when a boss or friend piece that normally does not drop is warped. FinishMove then
        /// sets drop back to false after the warped fall lands.
        /// </summary>
        private bool warpDrop;

        public bool swapping;

        /// <summary>
        /// Holds the current tilt tween from moveFromList. It is killed before a new one starts so
        /// that only one rotation runs at a time.
        /// </summary>
        private Tweener tween;

        private void Update()
        {
            // When pppppppp is set to true, the next frame clears it and runs PieceDrop once with
            // default arguments.
            if (pppppppp)
            {
                pppppppp = false;
                this.PieceDrop();
            }
            // Per-frame work belongs to the behaviour object. The checks skip pooled pieces, which
            // are inactive and have a null theOne after Delete.
            if (gameObject.activeSelf && pieceActive) theOne.Action();
        }

        private void Awake()
        {
            // Zero-pads the counter to three digits, so a counter of 7 gives "P007". PadLeft only
            // pads, so from 1000 on ids have four digits.
            pieceId = "P" + Piece.NumofPiece.ToString().PadLeft(3,'0');
            // This sets DOTween's global default ease, so it affects every tween created
            // afterwards by any object, not only this piece.
            DOTween.defaultEaseType = Ease.InOutQuad;
            NumofPiece++;
        }

        public void ResetPieceNum()
        {
            // Resets the shared static counter even though this is an instance method. Pieces
            // created later can reuse ids of pieces still in PieceMap, and RemoveFromList matches
            // by id.
            NumofPiece = 0;
        }

        /// <summary>
        /// The cell the piece rests in or is heading to. PieceDrop sets it to the path end, and
        /// FinishMove falls again while Position differs from it.
        /// </summary>
        public Vector3 LastPos;

        public void ChooseClass(Vector2 pos, PieceDataManager.PieceDataStruct data, bool setPosition = true, bool stopMove = false)
        {
            // SetData has not run yet, so this reads the id from the piece's previous data. Such a
            // piece keeps its old data and behaviour and only logs an error.
            if (id == 302)
            {
                Debug.LogError("Fashon Monster dont die");
                return;
            }

            // Stopping first means a running fall coroutine cannot move the piece after it is
            // reinitialised.
            if (stopMove)
            {
                StopMove();
            }
            SetData(data);
            if (setPosition)
            {
                // A negative x means "keep the current position": pos becomes Position and LastPos
                // is set to it. Otherwise the piece jumps to pos.
                if (pos.x < 0)
                {
                    pos = Position;
                }
                else
                {
                    Position = pos;
                }
                LastPos = pos;
            }
            // pieceClass here is the value SetData has just read from data.Class. Any other class
            // gets no new behaviour, so theOne keeps its previous value.
            switch (pieceClass)
            {
               case PieceManager.PieceClass.UsualPiece:
                    match = true;
                    ChooseType_UsualPiece(pos, data);
                    break;
               case PieceManager.PieceClass.Gimmick:
                    ChooseType_Gimmick(pos, data);
                    break;

            }
        }

        /// <summary>
        /// Maps the state from data to a behaviour. Only the arrow, bomb and rainbow cases set
        /// powerType, so the rest keep the none that SetData wrote. Unknown states fall back to
        /// NormalState.
        /// </summary>
        private void ChooseType_UsualPiece(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            switch (state)
            {
                case PieceManager.PieceState.normal:
                    theOne = new NormalState();
                    break;

                case PieceManager.PieceState.arrowHorizontal:
                    theOne = new ArrowHorizontalState();
                    powerType = PieceManager.PowerType.arrowHorizontal;
                    break;

                case PieceManager.PieceState.arrowVertical:
                    theOne = new ArrowVerticalState();
                    powerType = PieceManager.PowerType.arrowVertical;
                    break;

                case PieceManager.PieceState.bomb:
                    theOne = new BombPieceState();
                    powerType = PieceManager.PowerType.initiatingBomb;
                    break;

                case PieceManager.PieceState.rainbow:
                    theOne = new RainbowPieceState();
                    powerType = PieceManager.PowerType.rainbow;
                    break;

               case PieceManager.PieceState.eviPiece:
                    theOne = new EviPieceState();
                    break;
                case PieceManager.PieceState.sle:
                    theOne = new SleepPieceState();
                    break;
                case PieceManager.PieceState.dynaPiece:
                    theOne = new DynamitePieceState();
                    break;
                case PieceManager.PieceState.fashion_piece:
                    theOne = new FashionPiece();
                    break;
                case PieceManager.PieceState.drunk_Piece:
                    theOne = new DrunkPieceState();
                    break;
                case PieceManager.PieceState.scared_piece:
                    theOne = new DrunkPieceState();
                    break;
                default:
                    theOne = new NormalState();
                    break;
            }
            // Instance and Container are assigned before Init, so Init can already reach the
            // GameObject and this piece.
            theOne.Instance = gameObject;
            theOne.Container = this;
            theOne.Init(pos, data);
        }

        private void ChooseType_Gimmick(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            if(state == PieceManager.PieceState.crack)
            {
                theOne = new Crack();
            }

            // A Path of exactly this text builds SuperPiece directly. Any other text goes through
            // PieceFactroy's generic lookup, and that result decides theOne.
            if (data.Path == "GameScene.Object.SuperPiece")
            {
                theOne = new SuperPiece();
            }
            else
            {
                theOne = PieceFactroy.getPieceInstance<Gimmick>(data.Path);
            }
           
            // Fallback chain when the lookup returns null. The path is logged, then a Path with
            // exactly one '#' is joined without it and tried in the second factory method, so
            // "A#B" becomes "AB". Cloud is the last resort, so theOne is never null after this.
            if(theOne == null)
            {
                Debug.LogError(data.Path);
                string[] strTmp = data.Path.Split('#');
                if(strTmp.Length == 2)
                {
                    theOne = PieceFactroy.instance.getDllGimmickInstace(strTmp[0] + strTmp[1]);
                }
                if(theOne == null)
                {
                    theOne = new Cloud();
                }

            }
            theOne.Instance = gameObject;
            theOne.Container = this;
            theOne.Init(pos, data);
        }

        //画像やデータなど、ピースの情報を再設定する部分
        private void SetData(PieceDataManager.PieceDataStruct data)
        {
            if (data.Move == 1)
            {
                move = true;
            }
            else
            {
                move = false;
            }
            if (data.Drop == 1)
            {
                drop = true;
            }
            else
            {
                drop = false;
            }

            if (!gameObject.activeSelf) gameObject.SetActive(true);

            // childCount is read once and the loop runs by index. This works because Unity's
            // Destroy takes effect at the end of the frame, so the indices stay valid during the
            // loop.
            int childCount = animator.transform.childCount;
            for (int i = 0; i < childCount; i++)
            {
                Destroy(animator.transform.GetChild(i).gameObject);
            }

            // Only coroutines started through runCortian are stopped here. The fall coroutine is
            // stopped separately through StopMove.
            for (int i = 0; i < coroList.Count;i++)
            {
                if (coroList[i] != null)
                {
                    StopCoroutine(coroList[i]);
                }
            }
            coroList.Clear();

            ResetScale();

            dead = false;
            isBoss = false;
            targetCheck = false;

            systemName = data.SystemName;
            className = data.Path;
            audioName = data.Clip;

            animator.runtimeAnimatorController = null;
            // The array is sized to the full Images length. The loop stops at the first "-" after
            // index 0, so Images {"a","b","-","c"} gives four slots with slots 2 and 3 left null.
            // Slot 0 is always loaded.
            mySprites = new Sprite[data.Images.Length];

            render.enabled = true;
            render.sprite = PieceFactroy.GetSprite(systemName);
            for (int i = 0; i < mySprites.Length; i++)
            {
                if (i > 0 && data.Images[i] == "-")
                {
                    break;
                }
                mySprites[i] = PieceFactroy.GetSprite(data.Images[i]);
            }

            // Each entry of data.Particle is passed to PieceManager.action.LoadParticle as soon as
            // the data is applied.
            pa = data.Particle;
            for (int i = 0; i < pa.Length; i++)
            {
                PieceManager.action.LoadParticle(pa[i]);
            }
            tg = data.Target;

            render.color = new Color(255, 255, 255, 255);

            // The integers from data are cast straight to the enums with no range check.
            pieceClass = (PieceManager.PieceClass)data.Class;
            state = (PieceManager.PieceState)data.State;
            type = (PieceManager.PieceType)data.Type;
            hp = data.Hp;
            id = data.Id;
            limit = data.Limit;
            powerType = PieceManager.PowerType.none;
            acquisition = data.Acquition;
            match = false;
            keyLimitCheck = false;
            swapping = false;

            // Deleted pieces stay Dead, and PieceDrop refuses Dead pieces. Going back to Ready
            // here is what lets a reused piece fall again.
            situation = PieceManager.PieceSituation.Ready;
        }

        public void ResetScale(bool onlyscale = false)
        {
            // With onlyscale the running tweens and rotation are left alone. Otherwise the tweens
            // on the root and on the animator child are killed without completing, and both
            // rotations are zeroed.
            if (!onlyscale)
            {
                DOTween.Kill(gameObject.transform, false);
                animator.gameObject.transform.DOKill(false);
                transform.localRotation = new Quaternion();
                animator.transform.localRotation = new Quaternion();
            }
            transform.localScale = Vector3.one;
            animator.transform.localScale = Vector3.one;
        }

        public void ResetRotation()
        {
            // The product is 0.2 seconds, so rotation and scale return together. The running tilt
            // tween is not killed here, and FinishMove kills it before calling this.
            animator.transform.DOLocalRotate(Vector3.zero, 0.5f*0.4f);
            transform.DOLocalRotate(Vector3.zero, 0.5f*0.4f);
            transform.DOScale(Vector3.one, 0.2f);
        }
        //属性と種類を再設定できるオーバーライド1
        public void ChangeState(PieceManager.PieceState PState, PieceManager.PieceType pType, int eviCount = 1)
        {
            // All three overloads drop the call silently when the piece is inactive. This one
            // passes both values on unchanged.
            if (gameObject.activeSelf && pieceActive) theOne.ChangeState(PState, pType, eviCount);
        }
        //属性を再設定できるオーバーライド
        public void ChangeState(PieceManager.PieceState PState, int eviCount = 1)
        {
            // Keeps the current Type and changes only the state.
            if (gameObject.activeSelf && pieceActive) theOne.ChangeState(PState, Type, eviCount);
        }
        //種類を再設定できるオーバーライド
        public void ChangeState(PieceManager.PieceType pType, int eviCount = 1)
        {
            // Keeps the current State and changes only the type.
            if (gameObject.activeSelf && pieceActive) theOne.ChangeState(State, pType, eviCount);
        }

        public void Delete()
        {
            // This overload is the completion callback of ScaleAndDestroy's shrink tween, so that
            // path always requests a board drop.
            Delete(false,false);
        }

        /// <summary>
        /// ピースをプールに戻す
        /// </summary>
        public void Delete(bool noDrop,bool mustDie = false)
        {
            // A second Delete on a dead piece does no cleanup. Unless noDrop is set, it only asks
            // the board to drop. mustDie forces the full removal anyway.
            if (!mustDie && dead)
            {
                if (!noDrop) PieceManager.action.DropPiece(0.38f);
                return;
            }
            dead = true;
            // With move false and noDelete true, CheckTarget subtracts from a matching goal and
            // returns without calling ScaleAndDestroy, which would reach Delete again. Id 222 is
            // not counted here.
            if (id != 222) CheckTarget(false, id, true);
            targetCheck = false;
            id = -1;
            situation = PieceManager.PieceSituation.Dead;
            // StopAllCoroutines also ends the fall and wait coroutines that are not in coroList,
            // which is why clearing the list afterwards is enough.
            StopAllCoroutines();
            coroList.Clear();
            DOTween.Kill(gameObject.transform, false);
            anim.Stop();
            animator.runtimeAnimatorController = null;
            if (particle)
            {
                particle = null;
            }
            GetComponent<Animation>().Stop();
            // The cells are freed before DropPieceW is requested below.
            RemoveFromList();
            if (!noDrop) PieceManager.action.DropPieceW();
            // Moves the piece off the board before it is deactivated and pooled.
            Position = new Vector3(-12, 0);
            pieceActive = false;
            // Each sub piece gets the no-argument Delete, so each may request its own board drop.
            if(theOne != null && theOne.subPiece != null)
            {
                foreach(Piece p in theOne.subPiece)
                {
                    p.Delete();
                }
            }
            theOne = null;
            gameObject.SetActive(false);
            // The piece goes into the pool inactive, with theOne null and id -1. It must go
            // through ChooseClass before it is used again.
            PieceManager.action.PieceBox.Add(this);
        }

        public void StopMove()
        {
            // Only the fall coroutine is stopped. Position stays wherever it was mid-path, and
            // LastPos is unchanged.
            if (moveCoro != null) StopCoroutine(moveCoro);
            situation = PieceManager.PieceSituation.Ready;
        }

        public void PieceDrop(int spawn = 0,bool repeat = false)
        {
            if (!drop)
            {
                return;
            }

            // Refused when the piece is dead, is a power-piece situation without a powerType, or
            // is already dropping. A repeat call, made when a leg ends, is allowed through.
            if(situation == PieceManager.PieceSituation.Dead || (situation == PieceManager.PieceSituation.PowerPiece && powerType == PieceManager.PowerType.none) || (situation == PieceManager.PieceSituation.Drop && !repeat)){
                return;
            }

            moveListPos = findNewListPosition();
            // A spawn above 8 lifts the piece to height spawn in its column. This happens after
            // the path was computed, so the fall starts from that height.
            if (spawn > 8)
            {
                Position = new Vector3(Position.x, spawn);
            }
            // The path ends somewhere else, so the piece falls. Its old cells are cleared and the
            // end cell is claimed in PieceMap at index LastPos.x * Width + LastPos.y right away,
            // so other pieces' searches see it as taken.
            if (moveListPos[moveListPos.Count - 1] != Position)
            {
                if (gameObject.activeSelf)
                {
                    // The speed ramp starts only when this is not already a drop. A repeat leg
                    // keeps the speed it has built up.
                    if (gameObject.activeSelf && situation != PieceManager.PieceSituation.Drop && pieceActive)
                    {
                        StartCoroutine(IncreaseSpeed());
                    }
                    situation = PieceManager.PieceSituation.Drop;
                    LastPos = moveListPos[moveListPos.Count - 1];
                    RemoveFromList();
                    PieceManager.PieceMap[(int)LastPos.x * Width + (int)LastPos.y] = this;

                    if (moveCoro != null) StopCoroutine(moveCoro);
                    if (pieceActive && gameObject.activeSelf)
                    {
                        moveCoro = StartCoroutine(moveFromList(moveListPos));
                    }
                    return;
                }
            }
            else if (repeat)
            {
                FinishMove(true);
            }
            else
            {
                ResetRotation();

            }
        }

        //落ちる先の階層を判定する
        private List<Vector3> findNewListPosition()
        {
            int nextPosX;
            int nextPosY;
            //リストと座標の初期化。
            nextPosX = (int)Position.x;
            nextPosY = (int)Position.y - 1;
            listTmp.Clear();
            listTmp.Add(Position);

            //未検証の階層がなくなるまで繰り返す
            while (nextPosY >= 0)
            {
                if (PieceManager.IsNextDrop(nextPosX, nextPosY, true))
                {
                    listTmp.Add(new Vector2(nextPosX, nextPosY));
                    nextPosY--;
                    continue;
                }
                //          右へ落ちる / 1つ下の階層の1つ右に乗るか / 1つ下の階層の1つ右に乗れるかどうじょうを判定する

                else if (PieceManager.IsNextDrop(nextPosX + 1, nextPosY, false) && PieceManager.IsDiagonal(false, nextPosX, nextPosY))
                {
                    nextPosX++;
                    listTmp.Add(new Vector2(nextPosX, nextPosY));
                    nextPosY--;
                }
                else if (PieceManager.IsNextDrop(nextPosX - 1, nextPosY, false) && PieceManager.IsDiagonal(true, nextPosX, nextPosY))
                {
                    nextPosX--;
                    listTmp.Add(new Vector2(nextPosX, nextPosY));
                    nextPosY--;
                }
                else
                {
                    break;
                }
            }

            // The ice floor is read at LastPos, which PieceDrop has not yet updated for this path.
            // Type 1 slides the path end left and Type 0 slides it right.
            FixGimmick fixGi = GimmickManager.fixGimmicks[(int) LastPos.x * Grid.width + (int) LastPos.y];
            if (fixGi && fixGi.state == GimmickManager.FixGimmickState.iceFloor)
            {
                if (fixGi.Type == 1)
                {
                    return CheckLateral(true);
                }
                if (fixGi.Type == 0)
                {
                    return CheckLateral(false);
                }
            }

            // Returns listTmp itself, so the caller must copy it before the next search clears it.
            return listTmp;
        }

        /// <summary>
        /// Straight-down search only. When the piece cannot move down, it falls back to single
        /// one-step sideways tries, and each try rebuilds listTmp from Position.
        /// </summary>
        private List<Vector3> CheckDown()
        {
            int nextPosX;
            int nextPosY;
            //リストと座標の初期化。
            nextPosX = (int)Position.x;
            nextPosY = (int)Position.y - 1;
            listTmp.Clear();
            listTmp.Add(Position);

            while (nextPosY >= 0)
            {
                if (PieceManager.IsNextDrop(nextPosX, nextPosY, true))
                {
                    listTmp.Add(new Vector2(nextPosX, nextPosY));
                    nextPosY--;
                    continue;
                }
                else
                {
                    break;
                }
            }

            if (listTmp[listTmp.Count - 1] != Position)
            {
                return listTmp;
            }
            //右検索
            return CheckRight();
        }

        //右検索
        private List<Vector3> CheckRight()
        {
            int nextPosX;
            int nextPosY;
            //リストと座標の初期化。
            nextPosX = (int)Position.x;
            nextPosY = (int)Position.y - 1;
            listTmp.Clear();
            listTmp.Add(Position);

            // Tests the x-1 column with IsDiagonal(true,...), the same pairing the left branch of
            // findNewListPosition uses.
            if (PieceManager.IsNextDrop(nextPosX - 1, nextPosY, false) && PieceManager.IsDiagonal(true, nextPosX, nextPosY))
            {
                listTmp.Add(new Vector2(nextPosX, nextPosY));
                return listTmp;
            }

            return CheckLeft();
        }

        //左検索
        private List<Vector3> CheckLeft()
        {
            int nextPosX;
            int nextPosY;
            //リストと座標の初期化。
            nextPosX = (int)Position.x;
            nextPosY = (int)Position.y - 1;
            listTmp.Clear();
            listTmp.Add(Position);

            // Tests the x+1 column with IsDiagonal(false,...). When blocked, the list holds only
            // Position, which callers treat as no move.
            if (PieceManager.IsNextDrop(nextPosX + 1, nextPosY, false) && PieceManager.IsDiagonal(false, nextPosX, nextPosY))
            {
                listTmp.Add(new Vector2(nextPosX, nextPosY));
            }

            return listTmp;
        }



        ///横移動検索
        private List<Vector3> CheckLateral(bool left = false)
        {
            int nextPosX;
            int nextPosY;
            //リストと座標の初期化。
            nextPosX = (int)listTmp[listTmp.Count - 1].x;
            nextPosY = (int)listTmp[listTmp.Count - 1].y;

            //未検証の階層がなくなるまで繰り返す
            if (!left)
            {
                while (nextPosX < 9)
                {
                    if (PieceManager.IsNextDrop(nextPosX + 1, nextPosY, true))
                    {
                        nextPosX++;
                        listTmp.Add(new Vector2(nextPosX, nextPosY));
                        continue;
                    }
                    else
                        break;
                }
            }
            else
            {
                while (nextPosX >= 0)
                {
                    if (PieceManager.IsNextDrop(nextPosX - 1, nextPosY, true))
                    {
                        nextPosX--;
                        listTmp.Add(new Vector2(nextPosX, nextPosY));
                        continue;
                    }
                    else
                        break;
                }
            }

            return listTmp;
        }

        //配列に入っている移動順でピースを移動させるコルーチン
        private IEnumerator moveFromList(List<Vector3> posList)
        {
            situation = PieceManager.PieceSituation.Drop;

            // Copying is needed because CheckFixGimmick can call PieceDrop mid-walk. That runs a
            // new search, which clears listTmp, the list posList refers to.
            List<Vector3> dummyList = new List<Vector3>();

            for (int i = 0; i < posList.Count; i++)
            {
                dummyList.Add(new Vector2(posList[i].x, posList[i].y));
            }
         
            int rot = 0;

         
            for (int i = 0; i < dummyList.Count; i++)
            {
                // A point more than 0.2 to the left tilts the piece to -45 degrees, more than 0.2
                // to the right tilts it to +45, and anything else returns it to 0. rot stops the
                // same tilt from restarting at every point.
                if (Position.x - dummyList[i].x > 0.2f && rot != -1)
                {
                    DOTween.Kill(tween, false);
                    rot = -1;
                    tween = transform.DOLocalRotate(new Vector3(0, 0, -45), 0.3f);
                }
                else if (((Position.x - dummyList[i].x < -0.2f)) && rot != 1)
                {
                    DOTween.Kill(tween, false);
                    rot = 1;
                    tween = transform.DOLocalRotate(new Vector3(0, 0, 45), 0.3f);
                }
                else if (rot != 0)
                {
                    DOTween.Kill(tween, false);
                    rot = 0;
                    tween = transform.DOLocalRotate(Vector3.zero, 0.18f);
                }
                // Each path point starts a stretch tween, and the 0.2 second scale-back in
                // ResetRotation undoes it on landing.
                transform.DOScale(new Vector3(0.92f, 1.08f), 0.2f);

                while (Position.y - dummyList[i].y > 0.1f)
                {
                    // The step is 6.8 × speed × deltaTime per frame. At speed 1.0 and 60 fps that
                    // is about 0.113 units per frame. The loop ends within 0.1 above the point.
                    Position = Vector3.MoveTowards(Position, dummyList[i], 6.8f * speed * Time.deltaTime);
                    yield return null;
                    // Checked after every frame. A piece deleted or regrouped mid-fall stops, and
                    // so does one taken over by a warp or a capsule hole in the cell
                    // CheckFixGimmick(1) reads.
                    if (situation == PieceManager.PieceSituation.Dead)
                    {
                        yield break;
                    }
                    if (CheckFixGimmick(1))
                    {
                        yield break;
                    }
                }
                if (CheckFixGimmick(0))
                {
                    yield break;
                }

                // The horizontal settle runs at a flat 7 units per second, regardless of speed,
                // until x is within 0.1 of the point.
                while (((Position.x - dummyList[i].x) > 0.1f || Position.x - dummyList[i].x < -0.1f))
                {
                    if(rot != 0)
                    {
                        DOTween.Kill(tween, false);
                        tween = transform.DOLocalRotate(Vector3.zero, 0.18f);
                    }
                    Position = Vector3.MoveTowards(Position, dummyList[i], 7f * Time.deltaTime);
                    yield return null;
                }

            }
            ///////最終移動
            Position = dummyList[dummyList.Count- 1];
            PieceDrop(0, true);
            PieceManager.action.DropPiece(0.38f);

        }

        /// <summary>
        /// Acts only when x is a whole number, so a piece mid-way through a diagonal step is
        /// ignored. Both x and y+1 must be within 0..8, and the cell read is px * width + y +
        /// plusNum. Returns true when the gimmick took over the piece, so the caller stops its own
        /// movement.
        /// </summary>
        public bool CheckFixGimmick(int plusNum = 0)
        {
            int px = (int)Position.x;
            float posx = (int)Position.x;
            if (Position.x != posx) return false;
            if ((int)Position.y + 1 < 0 || (int)Position.y + 1 >= 9 || px < 0 || px >= 9) return false;
            FixGimmick gim = GimmickManager.fixGimmicks[px * width + (int)Position.y + plusNum];
            if (gim && gim.state != GimmickManager.FixGimmickState.none)
            {
                if(State == PieceManager.PieceState.key && gim.state == GimmickManager.FixGimmickState.capsuleHole)
                {
                    KeyDie();
                    return true;
                }
                else if(gim.state == GimmickManager.FixGimmickState.warp && gim.acquisition == 0 && gim.parallelPos >= 0)
                {
                    // The warp target index is split as x = pos/9 and y = pos%9, so 23 becomes
                    // cell (2,5). The warp happens only when a fixed gimmick exists there and the
                    // PieceMap slot is empty.
                    int pos = gim.parallelPos;
                    FixGimmick newGimmick = GimmickManager.fixGimmicks[pos];
                    if (newGimmick)
                    {
                        Piece p = PieceManager.PieceMap[pos];
                        if (!p)
                        {
                            Vector3 newPos = new Vector3(pos/9, pos%9);
                            RemoveFromList();
                            PieceManager.PieceMap[pos] = this;
                            Position = newPos;
                            LastPos = newPos;
                            if (!drop)
                            {
                                if (isBoss || isFriend)
                                {
                                    warpDrop = true;
                                }
                            }
                            // drop is forced on so the warped piece can fall from its new cell.
                            // For boss and friend pieces, warpDrop makes FinishMove switch it off
                            // again.
                            drop = true;
                            PieceDrop(0, true);
                            PieceManager.action.DropPiece(0.38f);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public void FinishMove(bool bounce = true,bool noCheck = false)
        {
            DOTween.Kill(tween, false);
            ResetRotation();
            // The piece has not reached the cell it claimed, so it falls again instead of landing.
            if (Position != LastPos)
            {
                PieceDrop(0);
                return;
            }
            if (moveCoro != null) StopCoroutine(moveCoro);
            Position = LastPos;
            // theOne must be set here. After Delete it is null.
            theOne.FinishMove();
            if (situation == PieceManager.PieceSituation.Drop)
            {
                situation = PieceManager.PieceSituation.Ready;
            }

            // The heartBomb and dyna states land without the bounce clip. The sound below still
            // depends only on bounce.
            if (State != PieceManager.PieceState.heartBomb && State != PieceManager.PieceState.dyna)
            {
                if (bounce) StartBounceAnimation();
            }

            // Range with int bounds excludes 3, so 0, 1 and 2 each pick one of the three landing
            // sounds.
            int soundRnd = UnityEngine.Random.Range(0, 3);
            AudioManager.GameSe soundEnum = AudioManager.GameSe.landing;
            switch (soundRnd)
            {
                case 0:
                    break;
                case 1:
                    soundEnum = AudioManager.GameSe.landing2;
                    break;
                case 2:
                    soundEnum = AudioManager.GameSe.landing3;
                    break;
            }
            if (bounce) AudioManager.PlaySoundEffect(soundEnum, 1f);
            // Only usual pieces run the match rules on landing, and noCheck skips them.
            if (!noCheck && pieceClass == PieceManager.PieceClass.UsualPiece)
            {
                RuleCheck();
            }

            //ワープ滑り対策
            if (warpDrop)
            {
                drop = false;
                warpDrop = false;
            }


        }

        public void SetBackAnimation(Vector3 nextPos)
        {
            anim.enabled = true;

            // Equal x picks Up or Down by y, and an identical position plays Down. Otherwise Right
            // or Left is chosen by x.
            if (nextPos.x == Position.x)
            {
                if (nextPos.y > Position.y)
                {
                    anim.Play("MoveBack_Up");
                }
                else
                {
                    anim.Play("MoveBack_Down");
                }
            }
            else if (nextPos.x > Position.x)
            {
                anim.Play("MoveBack_Right");
            }
            else
            {
                anim.Play("MoveBack_Left");
            }
        }

        public void MoveToLocation(Piece targ)
        {
            // The piece is marked Dead at once, so PieceDrop ignores it during the one-second
            // flight. On arrival it damages targ with itself as the source and shrinks away.
            situation = PieceManager.PieceSituation.Dead;
            transform.DOLocalMove(targ.Position, 1f).OnComplete(() =>
            {
                targ.GimmickDamage(this);
                ScaleAndDestroy(false);
            });
        }

        public void StartBounceAnimation()
        {
            // Stopping first makes the clip restart from its beginning even if it was already
            // playing.
            anim.Stop();
            anim.enabled = true;
            anim.Play("bounce");
        }

        //多分スキル発動中のエフェクト
        //吹き出し
        public void CheckedAnimation()
        {
            float rotateVal = 25;
            float time = 0.25f;
            // Swings to -25 degrees in 0.25 seconds, then DoLoopRotateAnimation swings between +25
            // and -25 every 0.5 seconds forever, until CheckedAnimationStop is called.
            transform.DORotate(new Vector3(0, 0, -rotateVal), time).SetEase(Ease.Linear).OnComplete(DoLoopRotateAnimation);
        }
        //吹き出しせとぉっぷ
        public void CheckedAnimationStop()
        {
            bool iscomplete = false;
            // DOKill(false) kills every tween on the transform without completing it, scale tweens
            // included, before rotating back to 0 over 0.5 seconds.
            transform.DOKill(iscomplete);
            transform.DORotate(new Vector3(0, 0, 0), 0.5f).SetEase(Ease.Linear);
        }
        //吹き出しの捩じれ
        private void DoLoopRotateAnimation()
        {
            float rotateVal = 25;
            float time = 0.25f;
            // SetLoops(-1) never ends on its own, so the sway has to be killed from outside.
            transform.DORotate(new Vector3(0, 0, rotateVal), time * 2).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        //変化開始
        public void StartChangeAnimation()
        {
            // DOtweenで拡大縮小アニメーション
            //DOをつけると、returnがなくても処理が実行される
            gameObject.transform.DOScale(new Vector3(0.6f, 0.6f, 0.6f), 0.05f).OnComplete(doLoopAnimation);
        }
        //変化時エフェクト
        private void doLoopAnimation()
        {
            // DOtweenで拡大縮小アニメーション
            //DOをつけると、returnがなくても処理が実行される

            gameObject.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), 0.15f).SetLoops(3, LoopType.Yoyo)
                .OnComplete(doWhenFinshed);
        }
        //変化終わり
        private void doWhenFinshed()
        {
            gameObject.transform.DOScale(new Vector3(1f, 1f, 1f), 0.05f);
        }
        //消える時の壊うれる演出(死ぬときに使われてる)
        public void AlphaChange(float val, bool noCallBack = false)
        {
            // The fade target is the material's alpha minus val, so alpha 1 with val 0.3 fades to
            // 0.7 over 0.4 seconds. theOne.AnimCallBack runs at the end unless noCallBack is set,
            // so theOne must still be set then.
            float strength = render.material.color.a - val;
            render.DOFade(strength, 0.4f).OnComplete(() =>
            {
                if (!noCallBack) theOne.AnimCallBack();
            });
        }
        //透過率を0にする↑を背景に溶け込ませるやつ
        public void AlphaZero()
        {
            // Writes the material colour, white with zero alpha. AlphaChange reads this alpha as
            // its starting point.
            Color col = new Color(1, 1, 1, 0);
            render.material.color = col;
        }

        //アニメーションやエフェクトが巻き込まれるように前に出す
        //手前に置く
        public void ChangeOrderInLayer()
        {
            // Order 30 draws the sprite above pieces at the default order 0 until
            // ResetOrderInLayer is called.
            render.sortingOrder = 30;
        }
        //手前に置くのやめるやつ
        public void ResetOrderInLayer()
        {
            render.sortingOrder = 0;
        }

        public delegate IEnumerator FuncTest();

        /// <summary>
        /// Tracks coroutines started through runCortian, so SetData and ReGroup can stop exactly
        /// these without touching the fall coroutine.
        /// </summary>
        List<Coroutine> coroList = new List<Coroutine>();

        public void runCortian(FuncTest functest)
        {
            // Ignored when the piece is inactive, because Unity cannot start coroutines on an
            // inactive GameObject.
            if (pieceActive && gameObject.activeSelf)
            {
                coroList.Add(StartCoroutine(functest()));
            }
        }

        public delegate IEnumerator CorutinForSELoad(string gimmickName, string[] filename);

        public void runCortian(CorutinForSELoad functest,string gimmickName,string[] filename)
        {
            if (gameObject.activeSelf && pieceActive)
            {
                // Same tracking as the other overload, for coroutines that take a gimmick name and
                // file names.
                coroList.Add(StartCoroutine(functest(gimmickName,filename)));
            }
        }

        //ピースの再配置に使われている。1つずつ消えて、ゴールエリアへ集まって消える忍イメージなので忘れないように
        public void ReGroup(Vector2 pos)
        {
            // ReGroup marks the piece dead and stops its fall and tracked coroutines right away,
            // so it neither falls nor runs effects while moving to pos.
            dead = true;
            StopMove();
            for (int i = 0; i < coroList.Count; i++)
            {
                if (coroList[i] != null)
                {
                    StopCoroutine(coroList[i]);
                }
            }
            coroList.Clear();
            situation = PieceManager.PieceSituation.Dead;
            PieceManager.action.DropPiece(0.38f);
            if (pieceClass == PieceManager.PieceClass.UsualPiece)
            {
                // Tweening the colour to its own value changes nothing visible and acts as a 0.2
                // second delay. The nested one gives a second delay after the move starts.
                render.DOColor(render.color, 0.2f).OnComplete(() =>
                    {
                        Util.MoveTo(gameObject, GetComponent<Animation>(), pos, 0.2f);
                        RemoveFromList();
                        theOne.NearDamage();
                        render.DOColor(render.color, 0.2f).OnComplete(() =>
                        {
                            // pieceClass is read again after the delays, so a piece whose class
                            // changed meanwhile shrinks away instead.
                            if (pieceClass == PieceManager.PieceClass.UsualPiece)
                            {
                                theOne.ReGroupProcess();
                            }
                            else
                            {
                                ScaleAndDestroy(false);
                            }
                        });
                    });
            }
            else
            {
                // dead must be reset here, because ScaleAndDestroy ends in Delete, which would
                // stop early on a dead piece.
                dead = false;
                ScaleAndDestroy(false);
            }
        }

        /// <summary>
        /// 基本的な段階で使用する
        /// </summary>
        /// <param name="special"></param>
        /// <param name="rainbow">combo partner: the caller fires the combo, so it goes quietly like noAction</param>
        /// <param name="explosion">the same, for the bomb of a rainbow-bomb combo</param>
        public void Destory(bool special = false, bool gimmick = false, bool power = false, bool noAction = false, bool rainbow = false, bool explosion = false)
        {
            if (theOne != null)
            {
                // rainbow and explosion are merged into noAction, so the behaviour sees only one
                // quiet flag. This and the forwarders below do nothing when theOne is null.
                theOne.Destory(special, gimmick, power,noAction || rainbow || explosion);
            }
        }

        /// <summary>
        /// 連鎖爆弾のためのオーバーロード
        /// </summary>
        /// <param name="special"></param>
        public void FinishBoomDestory(bool special = false)
        {
            if (theOne != null)
            {
                theOne.FinishBoomDestory(special);
            }
        }

        public void RuleCheck()
        {
            if (theOne != null)
            {
                // FinishMove calls this on landing, for usual pieces only.
                theOne.RuleCheck();
            }
        }

        public void MatchDamage(int x, int y)
        {
            if (theOne != null)
            {
                theOne.MatchDamage(x, y);
            }
        }

        /// <summary>
        /// 派生した詳細段階で使用する
        /// </summary>
        public void Damage(int x, int y)
        {
            if (theOne != null)
            {
                theOne.Damage(x, y);
            }
        }

        /// <summary>
        /// コンボダメージを発生させるオーバーロード
        /// </summary>
        public void PowerDamage(PieceManager.PieceState powerState)
        {
            if (theOne != null)
            {
                theOne.PowerDamage(powerState);
            }
        }

        /// <summary>
        /// 空のオーバーライドで、スキル発動時にやるべき処理をエレメントクラスで実装する
        /// </summary>
        public void SkillAction()
        {
            if (theOne != null)
            {
                theOne.SkillAction();
            }
        }

        /// <summary>
        /// 空のオーバーライドで、スキル発動時にダメージを処理させる場合に実装する
        /// </summary>
        public void SkillDamage()
        {
            if (theOne != null)
            {
                theOne.SkillDamage();
            }
        }

        /// <summary>
        /// 空のオーバーライドで、スキル発動時にダメージを処理させる場合に実装する
        /// </summary>
        /// <param name="num">攻撃対象の座標位置</param>
        public void SkillDamage(int num)
        {
            if (theOne != null)
            {
                theOne.SkillDamage(num);
            }
        }

        /// <summary>
        /// 空のオーバーライド、スキル発動時にピースが消える時に独自エフェクトやインスタンスを生成する場合に実装
        /// </summary>
        public void SkillDelete()
        {
            if (theOne != null)
            {
                theOne.SkillDelete();
            }
        }

        public void SkillWait(int num)
        {
            if (theOne != null)
            {
                theOne.SkillWait(num);
            }
        }

        public void GimmickDamage(Piece gim = null)
        {
            if (theOne != null)
            {
                theOne.GimmickDamage(gim);
            }
        }
        public void GimmickAction()
        {
            if (theOne != null)
            {
                theOne.GimmickAction();
            }
        }

        public void EndOfTurn()
        {
            if (theOne != null)
            {
                // Forwards to EndOfTurnCore, and BeginOfTurn below forwards to BeginOfTurnCore.
                theOne.EndOfTurnCore();
            }
        }

        public void UnlimitedEndOfTurn()
        {
            if (theOne != null)
            {
                theOne.UnlimitedEndOfTurn();
            }
        }

        public void BeginOfTurn()
        {
            if (theOne != null)
            {
                theOne.BeginOfTurnCore();
            }
        }

        public void EndSetFukki()
        {
            if (theOne != null)
            {
                theOne.EndSetFukki();
            }
        }

        public void EndCreateGrid()
        {
            if (theOne != null)
            {
                theOne.EndCreateGrid();
            }
        }

        public void CallOtherBaseFunction(int param)
        {
            if (theOne != null)
            {
                theOne.CallOtherBaseFunction(param);
            }
        }

        /// <summary>
        /// Makes each piece count toward a goal at most once. SetData and Delete clear it, and
        /// CheckTarget clears it again when no goal matched.
        /// </summary>
        public bool targetCheck;

        /// <summary>
        /// ロボットクラウドこと、ラシィコアのみ使用しない設計
        /// </summary>
        /// <param name="ID">立ち向かわせたい特定のターゲットを破壊したい場合に使用する</param>
        /// <returns></returns>
        public bool CheckTarget(bool move = true, int ID = 0,bool noDelete = false,bool unlimited = false)
        {
            // A piece already counted returns false, unless unlimited is set.
            if (targetCheck && !unlimited)
            {
                return false;
            }
            targetCheck = true;
            if (ID == 0)
            {
                ID = id;
            }
            // Only the piece-collection clear type looks for a matching target id. With move, the
            // count happens when the piece reaches the goal icon. Without move, targetVal is
            // subtracted now, and the piece either stays (noDelete) or shrinks away.
            if (GameManager.action._clearType == GameManager.ClearType.PIECE)
            {
                for (int i = 0; i < GameManager.action.TargetScores.Length; i++)
                {
                    if (ID == GameManager.action.TargetScores[i].targetID)
                    {
                        this.targetScore = GameManager.action.TargetScores[i];
                        if (move)
                        {
                            moveTargetPiece();
                        }
                        else
                        {
                            targetScore.SubstructVal(targetVal);
                            if (noDelete)
                            {
                                return true;
                            }
                            ScaleAndDestroy(false);
                        }
                        return true;
                    }
                }
            }
            // No goal matched, so the flag is released and a later check can try again.
            targetCheck = false;
            return false;
        }

        /// <summary>
        /// Amount subtracted from a goal. CheckTargetDie overwrites it with num, and SetData does
        /// not reset it, so the value carries into later checks and later uses.
        /// </summary>
        public int targetVal = 1;

        /// <summary>
        /// 他の　DetectTable or GimmickEventManager or PieceManage から使用される
        /// </summary>
        public void CheckTargetDie(bool move = true, int ID = 0,int num = 1)
        {
            targetVal = num;

            bool wasChecked = false;
            if (targetCheck)
            {
                wasChecked = true;
            }
            targetCheck = true;
            if (ID == 0)
            {
                ID = id;
            }
            if (!wasChecked && GameManager.action._clearType == GameManager.ClearType.PIECE)
            {
                for (int i = 0; i < GameManager.action.TargetScores.Length; i++)
                {
                    if (ID == GameManager.action.TargetScores[i].targetID)
                    {
                        this.targetScore = GameManager.action.TargetScores[i];
                        if (move)
                        {
                            moveTargetPiece();
                            return;
                        }
                        else
                        {
                            targetScore.SubstructVal(targetVal);
                        }
                    }
                }
            }

            ScaleAndDestroy(false);
        }

        private bool keyLimitCheck;

        public void KeyDie()
        {
            // Counts the key once per use. A second call only shrinks the piece away, and SetData
            // clears the flag.
            if (keyLimitCheck)
            {
                ScaleAndDestroy(false);
                return;
            }
            keyLimitCheck = true;
            PieceManager.action.keyLimit++;
            // keyLimit goes up before the target check, so a key counts even when no goal matches.
            this.CheckTargetDie(true);
        }

        public void moveTargetPiece()
        {
            RemoveFromList();
            situation = PieceManager.PieceSituation.GoingTarget;
            // Moves the piece 2 units toward negative z for the flight. The tweens below use world
            // coordinates, unlike the local Position used elsewhere.
            transform.position += new Vector3(0, 0, -2);
            transform.DOMoveX(targetScore.TargetPos().x, 1f).SetEase(Ease.InOutCubic);
            // X and Y tweens share the same one-second duration. The count and the shrink run when
            // the Y tween completes.
            transform.DOMoveY(targetScore.TargetPos().y, 1f).SetEase(Ease.InOutCubic).OnComplete(() =>
            {
                targetScore.SubstructVal(targetVal);
                ScaleAndDestroy(false);
            });
            transform.DOScale(new Vector3(0.7f, 0.7f, 0.7f), 1f);
        }

        /// <param name="time">スケール０になる速度</param>
        public void ScaleAndDestroy(bool arrow = false, bool bomb = false, float time = 0.3f)
        {
            // The bomb variant only pulses, from 0.2 up to 1.2 for 8 yoyo loops. It returns
            // without freeing cells or deleting.
            if (bomb)
            {
                transform.localScale = new Vector3(0.2f, 0.2f, 1);
                transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.2f).SetEase(Ease.InOutBounce).SetLoops(8, LoopType.Yoyo);
                return;
            }
            RemoveFromList();

            if (pieceClass == PieceManager.PieceClass.Gimmick)
            {
                GameManager.action.PuzzleScore = this.score;
            }
            // Completes into the no-argument Delete, so after time seconds the piece is pooled and
            // a board drop is requested.
            transform.DOScale(Vector3.zero, time).SetEase(Ease.OutCubic).OnComplete(Delete);
        }

        /// <summary>
        /// アイスが溶けた時のチョコ受け取りアニメーション
        /// </summary>
        /// <param name="pos"></param>
        public void MoveAndAction(Vector3 pos, float time = 0.5f)
        {
            // Moves in world space, then runs the behaviour's GimmickAction on arrival.
            gameObject.transform.DOMove(pos, time).SetEase(Ease.InOutCubic)
                .OnComplete(GimmickAction);

        }

        public void ScaleAnimation(float size = 0.7f)
        {
            // Dips to size and back to 1 in 0.15 seconds each way, 0.3 seconds overall.
            transform.DOScale(size, 0.15f).SetEase(Ease.InOutQuad).OnComplete(() =>
            {
                transform.DOScale(1f, 0.15f).SetEase(Ease.InOutQuad);
            });
        }

        protected IEnumerator IncreaseSpeed()
        {
            // Starts from PieceManager.action.SPEED. Normal mode steps up every 0.03 seconds to
            // 1.134; timeSpeed mode uses shorter waits and ends at 1.8. At 1.8 the vertical step
            // in moveFromList is 12.24 units per second. Waits shorter than a frame still last at
            // least one frame.
            speed = PieceManager.action.SPEED;
            if (!StageManager.timeSpeed)
            {
                yield return new WaitForSeconds(0.03f);
                speed = 0.44f;
                yield return new WaitForSeconds(0.03f);
                speed = 0.6f;
                yield return new WaitForSeconds(0.03f);
                speed = 0.85f;
                yield return new WaitForSeconds(0.03f);
                speed = 1.0f;
                yield return new WaitForSeconds(0.03f);
                speed = 1.134f;
            }
            else
            {
                yield return new WaitForSeconds(0.02f);
                speed = 0.47f;
                yield return new WaitForSeconds(0.01f);
                speed = 0.58f;
                yield return new WaitForSeconds(0.01f);
                speed = 0.73f;
                yield return new WaitForSeconds(0.01f);
                speed = 0.91f;
                yield return new WaitForSeconds(0.01f);
                speed = 1.14f;
                yield return new WaitForSeconds(0.01f);
                speed = 1.43f;
                yield return new WaitForSeconds(0.01f);
                speed = 1.8f;
            }

        }

        public void RemoveFromList()
        {
            // Scans the whole map and clears every slot holding a piece with this pieceId, not
            // just one cell.
            for (int i = 0; i < PieceManager.PieceMap.Length; i++)
            {
                if (PieceManager.PieceMap[i] && pieceId == PieceManager.PieceMap[i].GetPieceUniqueId)
                {
                    PieceManager.PieceMap[i] = null;
                }
            }
        }

        /// <summary>
        /// Restores a piece from saved values. A pId of 0 or less deletes without a board drop.
        /// Otherwise the data for pId is reloaded in place without moving, and hp, acquisition and
        /// state are overwritten afterwards. The behaviour was already chosen from the data's
        /// state, not from pState.
        /// </summary>
        public void SetData(int pId, int pHp, int pSprite, PieceManager.PieceState pState, int[] soz, int pAcqui)
        {
            targetCheck = true;
            if (pId <= 0)
            {
                Delete(true);
                return;
            }
            else
            {
                ChooseClass(Position, PieceDataManager.GetPieceData(pId), false);
                hp = pHp;
                acquisition = pAcqui;
                state = pState;
                // pSprite must index a loaded slot of mySprites, which comes from the data's
                // Images.
                render.sprite = mySprites[pSprite];
                theOne.sozai = soz;
                theOne.SaveDataSet(false);
            }
            
        }

        public void ScaleAndCallBack(float time)
        {
            transform.DOScale(Vector3.zero, time).SetEase(Ease.OutCubic).OnComplete(() =>
            {
                // Shrinks to zero and then calls AnimCallFunc(122). Unlike ScaleAndDestroy, it
                // does not delete or free cells.
                theOne.AnimCallFunc(122);
            });
        }

        /// <summary>
        /// Holds only the current fall coroutine. PieceDrop, StopMove and FinishMove stop it before
        /// a new one starts or the piece lands.
        /// </summary>
        private Coroutine moveCoro;

        //ワープ時における白い画像に覆われている間スワップを見られないようにするための待機
        //ほかのスワップ判定はピースよりギミックを優先している
        public void WaitAndEndMoving(float time)
        {
            // The active check is repeated after the wait, because the piece may have been
            // deactivated meanwhile.
            if (gameObject.activeSelf && pieceActive)
            {
                StartCoroutine(WaitAndEndMovingCor(time));
            }
        }

        private IEnumerator WaitAndEndMovingCor(float time)
        {
            yield return new WaitForSeconds(time);
            swapping = false;
            if (gameObject.activeSelf && pieceActive)
            {
                theOne.EndMoving();
            }
        }

        //ドカンと同じで顔の部分だけワープだったときにピースをドロップしないようにするやつ
        public void WaitAndFinishMove(float time, Vector3 newPos)
        {
            // After the wait, Position and LastPos are set to newPos together, so FinishMove lands
            // the piece without falling again, with no bounce or sound, and then the board drops.
            if (gameObject.activeSelf && pieceActive)
            {
                StartCoroutine(WaitAndFinishMoveCor(time, newPos));
            }
        }

        private IEnumerator WaitAndFinishMoveCor(float time, Vector3 newPos)
        {
            yield return new WaitForSeconds(time);
            swapping = false;
            Position = newPos;
            LastPos = newPos;
            FinishMove(false);
            PieceManager.action.DropPiece(0.38f);
        }

        //set dataのコルーチン数決めるための待機時間（状態と画像の設定に一桁ずつ)
        public void WaitAndCallBack(float time,int num = 0)
        {
            // When num is 98, the callback is followed by a landing with no bounce.
            if (gameObject.activeSelf && pieceActive)
            {
                StartCoroutine(WaitAndCallBackCor(time,num));
            }
        }

        private IEnumerator WaitAndCallBackCor(float time, int num)
        {
            yield return new WaitForSeconds(time);
            swapping = false;
            if (gameObject.activeSelf && pieceActive)
            {
                theOne.AnimCallFunc(num);
            }

            if (num == 98)
            {
                FinishMove(false);
            }
        }

        public void DestroyGameObject()
        {
            // Destroys the object outright instead of pooling it. No map cells are freed here.
            GameObject.Destroy(gameObject);
            GameObject.Destroy(this);
        }

        public List<Piece> getList()
        {
            // Joins the row and column runs through LastPos, using this piece's Type, with this
            // piece added. getListCount builds the same list only to count it.
            List<Piece> retList = Util.ListPlus (GetRaw(LastPos, Type), GetCollumn(LastPos, Type), this);
            return retList;
        }

        public int getListCount()
        {
            List<Piece> retList = Util.ListPlus(GetRaw(LastPos, Type), GetCollumn(LastPos, Type), this);
            return retList.Count;
        }

        public virtual List<Piece> GetCollumn(Vector2 pos, PieceManager.PieceType type, Piece bouns = null)
        {
            List<Piece> temp = PieceManager.GetTop(pos, LastPos, type, State);
            List<Piece> temp2 = PieceManager.GetBot(pos, LastPos, type, State);
            // A column where the pieces found above and below total one or none contributes
            // nothing. One above and one below totals 2 and is kept. bouns is passed to ListPlus
            // with the two lists.
            if (temp.Count + temp2.Count <= 1)
            {
                return new List<Piece>();
            }
            return Util.ListPlus(temp, temp2, bouns);
        }

        public virtual List<Piece> GetRaw(Vector2 pos, PieceManager.PieceType type, Piece bouns = null)
        {
            List<Piece> temp = PieceManager.GetLeft(pos, LastPos, type, State);
            List<Piece> temp2 = PieceManager.GetRight(pos, LastPos, type, State);
            // Same threshold as GetCollumn, applied to the left and right pieces.
            if (temp.Count + temp2.Count <= 1)
            {
                return new List<Piece>();
            }
            return Util.ListPlus(temp, temp2, bouns);
        }
    }
}
