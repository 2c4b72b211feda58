/*
 * Base behaviour for a board piece whose data lives on a Piece container, plus an ILRuntime
 * cross-binding adaptor that forwards overridden calls to interpreted code. Nearly every property
 * reads or writes a field on Container, so the container must be assigned before Init or any
 * accessor is used. Init loads the piece's sound names, marks the container active and then calls
 * the virtual InitProcess. BeginOfTurnCore and EndOfTurnCore wrap the turn hooks so that EndOfTurn
 * fires at most once per turn. ChangeState turns a state and colour into a piece data number and
 * rebuilds the container from it. Two coroutine pairs, run on the container, finish swaps and walk
 * self-moving pieces across the grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene;
using GameScene.Utility;
using GameScene.Manager;
using static GameScene.Manager.PieceManager;

namespace GameScene.Object
{
    public class PieceCore
    {

        //std
        public bool noPar = false;
        public int sPCheck = 0;

        //audio
        public string[] audioName;

        //other
        public string superPieceInfo;
        public List<Piece> subPiece;
        public Piece tPiece;

        public int[] sozai = new int[5];
        /// <summary>
        /// Delay handed from EndSwapAnimation to the AnimationEnd coroutine, because the coroutine
        /// is started without arguments.
        /// </summary>
        private float ssspeed = 0.5f;

        public PieceCore()
        {
        }

        //STATE
        protected bool dead = false;
        /// <summary>
        /// Backing flag for this core object only; it is separate from the container's own dead
        /// field, which UsualPiece.ReGroupProcess clears.
        /// </summary>
        public bool Dead
        {
            get { return dead; }
            set { dead = value; }
        }

        private bool IsDamage = false;
        public bool isDamage
        {
            get { return IsDamage; }
            set { IsDamage = value; }
        }

        /// <summary>
        /// Set once EndOfTurn has run this turn and cleared by BeginOfTurnCore, so repeated
        /// EndOfTurnCore calls do not fire EndOfTurn twice.
        /// </summary>
        protected bool endCheck;

        //look
        public Sprite[] mySprites
        {
            // Reads and writes the container's sprite array, so replacing it here replaces it on
            // the container too.
            get { return Container.mySprites; }
            set { Container.mySprites = value; }
        }

        //Instance
        private GameObject instace;
        public GameObject Instance
        {
            get { return instace; }
            set { instace = value; }
        }

        //Container
        private Piece container;
        /// <summary>
        /// The forwarding properties below dereference this container without a null check, so it
        /// must be set before any of them is touched.
        /// </summary>
        public Piece Container
        {
            get { return container; }
            set { container = value; }
        }

        //Rendrer
        public SpriteRenderer Render
        {
            get { return container.render; }
            set { container.render = value; }
        }

        //Animation
        public Animation Animation
        {
            get { return container.anim; }
            set { container.anim = value; }
        }

        public Animator Animator
        {
            get { return container.animator; }
            set { container.animator = value; }
        }

        public AudioSource audioSource
        {
            // Neither accessor stores anything: reads log an error and yield null, and writes log
            // an error and drop the value. Sound playback goes through PlaySound and PieceManager
            // instead.
            get
            {
                Debug.LogError("no Audio");
                return null;
            }
            set
            {
                Debug.LogError("no Audio");
            }
        }

        public AudioSource audioSource2
        {

            get
            {
                Debug.LogError("no Audio");
                return null;
            }
            set
            {
                Debug.LogError("no Audio");
            }
        }

        public ParticleSystem particle
        {
            get { return container.particle; }
            set { container.particle = value; }
        }

        public BossJump bossChild
        {
            get { return container.BossChild; }
            set { container.BossChild = value; }
        }

        public Vector3 Position
        {
            get
            {
                // Falls back to the origin when no GameObject is attached.
                if (instace != null)
                {
                    return instace.transform.localPosition;
                }
                return Vector3.zero;
            }
            // The setter has no null check and writes the world position, so Instance must be
            // assigned before Position is set.
            set { instace.transform.position = value; }
        }

        public PieceClass PieceClass
        {
            get { return container.pieceClass; }
            set { container.pieceClass = value; }
        }

        public PieceState State
        {
            get { return container.state; }
            set { container.state = value; }
        }

        public PieceType Type
        {
            get { return container.type; }
            set { container.type = value; }
        }

        public PowerType PowerType
        {
            get { return container.powerType; }
            set { container.powerType = value; }
        }

        //situation
        public PieceSituation Situation
        {
            get { return container.situation; }
            set { container.situation = value; }
        }

        public int Hp
        {
            get { return container.hp; }
            set { container.hp = value; }
        }

        public int Id
        {
            get { return container.id; }
            set { container.id = value; }
        }

        public int Acquisition
        {
            get { return container.acquisition; }
            set { container.acquisition = value; }
        }

        //---Situation---//
        public bool Move
        {
            get { return container.move; }
            set { container.move = value; }
        }

        public bool Match
        {
            get { return container.match; }
            set { container.match = value; }
        }

        public bool Drop
        {
            get { return container.drop; }
            set { container.drop = value; }
        }

        public bool IsBoss
        {
            get { return container.isBoss; }
            set { container.isBoss = value; }
        }

        //-----new-----//
        public Vector3 LastPos
        {
            get { return container.LastPos; }
            set { container.LastPos = value; }
        }

        //---Grid---//
        public int Witdh
        {
            // Returns the static grid width, not anything specific to this piece.
            get { return Grid.Width; }
        }

        public int[] Pa
        {
            // Returns the container's array itself, so writing to its elements changes the
            // container's data.
            get { return container.pa; }
        }

        public int[] Tg
        {
            get { return container.tg; }
        }

        //---------Common Function---------//
        public virtual void InitProcess(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {

        }

        public void Init(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {

            // Sounds are loaded and the container is marked active before the subclass hook runs,
            // so InitProcess overrides can already call PlaySound.
            LoadSECo();
            Container.pieceActive = true;
            InitProcess(pos, data);
        }

        /////////////////////////////////////

        public void BeginOfTurnCore()
        {
            endCheck = false;
            BeginOfTurn();
        }

        public void EndOfTurnCore()
        {
            // While the save schema reports both aru and setNotOver, the whole end-of-turn step is
            // skipped, including UnlimitedEndOfTurn.
            if (TorretroSaveDataSchema.instance != null)
            {
                if (TorretroSaveDataSchema.instance.aru && TorretroSaveDataSchema.instance.setNotOver)
                {
                    return;
                }
            }
            // UnlimitedEndOfTurn runs on every call; only EndOfTurn is limited to once between
            // BeginOfTurnCore calls.
            UnlimitedEndOfTurn();
            if (endCheck)
            {
                return;
            }
            // The flag is set before EndOfTurn runs, so a re-entrant call from inside it still
            // returns early.
            endCheck = true;
            EndOfTurn();
        }

        public void SaveDataSet(bool onlySetHp = false)
        {
            // Only pieces whose Animator GameObject carries a BossJump component get their HP
            // pushed to it. Animator must not be null here, or GetComponent throws.
            if (Animator.GetComponent<BossJump>())
            {
                Animator.GetComponent<BossJump>().SetHp(Hp, 5f, 0.1f, true);
            }
            // With onlySetHp, the subclass hook SaveDataFukki is skipped.
            if (onlySetHp)
            {
                return;
            }

            SaveDataFukki();
        }

        public virtual void SaveDataFukki()
        {
        }

        public virtual void EndOfAllAnimation()
        {
        }

        private void LoadSECo()
        {
            // Copies the reference from the container, so a null array throws on Length. Every
            // listed name is then requested from PieceManager, and PlaySound later indexes this
            // same array.
            audioName = Container.audioName;
            for (int i = 0; i < audioName.Length; i++)
            {
                PieceManager.action.GetPieceAudio(audioName[i]);
            }
        }

        public void PlaySound(int sourceNum = 0, int clipNum = 0)
        {
            // An out-of-range clipNum falls back to the name "dummy" instead of throwing, and an
            // entry of "-" makes the call return without playing.
            string audioName2 = "dummy";
            if (audioName.Length > clipNum)
            {
                audioName2 = audioName[clipNum];
            }
            if (audioName2 == "-")
            {
                return;
            }
            // The source key is the container's class name with the source number appended; for
            // example, a className of Box with sourceNum 1 gives Box1.
            PieceManager.action.PlaySound(Container.className + sourceNum, audioName2);
        }

        /// <summary>
        /// Maps a state to a base data number, offsets it by colour, and rebuilds the container
        /// through ChooseClass at the current position. Rainbow and eviPiece build immediately and
        /// skip the adjustments below. For example, bomb with pType 3 gives 19 + 3 = 22, and
        /// eviPiece with pType 2 and eviCount 1 gives 25 + 6 + 1 = 32. A state with no case keeps
        /// pNum 0, so only the colour offset is used.
        /// </summary>
        public void ChangeState(PieceState PState, PieceType pType, int eviCount = 1)
        {
            int pNum = 0;

            switch (PState)
            {

                case PieceState.normal:
                    pNum = 1;
                    break;

                case PieceState.arrowHorizontal:
                    pNum = 7;
                    break;

                case PieceState.arrowVertical:
                    pNum = 13;
                    break;

                case PieceState.bomb:
                    pNum = 19;
                    break;

                case PieceState.sle:
                    pNum = 44;
                    break;

                case PieceState.dynaPiece:
                    pNum = 50;
                    break;

                case PieceState.rainbow:
                    Container.ChooseClass(Position, PieceDataManager.GetPieceData(25), false, false);
                    return;

                case PieceState.eviPiece:
                    pNum = 25 + ((int)pType * 3) + eviCount;
                    Container.ChooseClass(Position, PieceDataManager.GetPieceData(pNum), false, false);
                    return;

                case PieceState.frozen_piece:
                    pNum = 233;
                    break;


                case PieceState.drunk_Piece:
                    pNum = 411;
                    break;

                case PieceState.scared_piece:
                    pNum = 440;
                    break;

                case PieceState.fashion_piece:
                    pNum = 303;
                    break;

            }

            // Before the map has been created, the horizontal and vertical arrow bases are
            // exchanged, so arrowHorizontal with pType 0 yields 13 at that point and 7 afterwards.
            if (!GridManager.mapCreate)
            {
                if (pNum == 7)
                {
                    pNum = 13;
                }
                else if (pNum == 13)
                {
                    pNum = 7;
                }
            }

            // A negative pType uses the container's Acquisition value as the offset instead; for
            // example, normal with pType -1 and Acquisition 4 gives 1 + 4 = 5.
            if ((int)pType < 0)
            {
                pNum += Acquisition;
            }
            else
            {
                pNum += (int)pType;
            }

            Container.ChooseClass(Position, PieceDataManager.GetPieceData(pNum), false, false);

        }

        /// <summary>
        /// From here on the virtual hooks are empty in the base class; subclasses such as
        /// UsualPiece supply the behaviour, and calling a base version does nothing.
        /// </summary>
        public virtual void Destory(bool special = false, bool gimmick= false, bool power = false, bool noAction = false)
        {
        }

        public virtual void FinishBoomDestory(bool special = false)
        {
        }

        public virtual void RuleCheck()
        {
        }

        public virtual void ReGroupProcess()
        {
        }

        public virtual void NearDamage()
        {
        }

        public virtual void MatchDamage(int x, int y)
        {
        }

        public virtual void Damage(int x, int y)
        {
        }

        public virtual void PowerDamage(PieceState powerState)
        {
        }

        public virtual void SkillAction()
        {
        }

        public virtual void SkillDamage()
        {
        }

        public virtual void SkillDamage(int num)
        {
        }

        public virtual void SkillDelete()
        {
        }

        public virtual void SkillWait(int num)
        {
        }

        public virtual void PieceAction()
        {
        }

        public virtual void GimmickDamage(Piece gim = null)
        {
        }

        public virtual void GimmickAction()
        {
        }

        public virtual void EndOfTurn()
        {
        }

        public virtual void UnlimitedEndOfTurn()
        {
        }

        public virtual void BeginOfTurn()
        {
        }

        public virtual void AnimCallBack()
        {
        }

        public virtual void AnimCallBack2()
        {
        }

        public virtual void AnimCallFunc(int param)
        {
        }

        public virtual void Action()
        {
        }

        public virtual void FinishMove()
        {
        }

        public virtual void FixDestroy()
        {
        }

        //Item
        public virtual void EndSetFukki()
        {
        }

        //Param
        public virtual void EndCreateGrid()
        {

        }

        public virtual void EndMoving()
        {
        }

        public virtual void CallOtherBaseFunction(int param)
        {
        }

        /// <summary>
        /// Marks the piece Moving and, after swapspeed seconds, returns it to Ready and re-checks
        /// matches. The speed is parked in ssspeed for the coroutine to read.
        /// </summary>
        public void EndSwapAnimation(float swapspeed = 0.5f)
        {
            ssspeed = swapspeed;
            Situation = PieceSituation.Moving;
            Container.runCortian(AnimationEnd);
        }

        private IEnumerator AnimationEnd()
        {
            yield return new WaitForSeconds(ssspeed);
            // The swap has ended, so the gimmick may be swapped again.
            Container.swapping = false;
            // Only a piece that is still Moving goes back to Ready, so a situation set during the
            // wait, such as Dead or Waiting, is kept. RuleCheck then runs before the drop is
            // requested.
            if (Situation == PieceSituation.Moving)
            {
                Situation = PieceSituation.Ready;
            }
            RuleCheck();
            PieceManager.action.DropPiece(0.38f);
        }

        /// <summary>
        /// Starts a coroutine that moves the piece up to num times into random free neighbouring
        /// cells, each step taking 0.1 + speed + 0.01 seconds. With num 3 and speed 0.35, the full
        /// walk lasts up to 1.38 seconds.
        /// </summary>
        public void StartPieceMove(int num = 1, float speed = 0.35f)
        {
            moveSpeed = speed;
            movePiece = num;
            Container.runCortian(PieceMove);
        }
        public float moveSpeed = 0.35f; //スワップ速度
        public int movePiece = 1;

        private IEnumerator PieceMove()
        {
            Situation = PieceSituation.Moving;

            for(int i = 0; i < movePiece; i++)
            {

                // Each step searches around LastPos. When no neighbour qualifies, the result is
                // nilVector3 and the loop stops, leaving the remaining steps unused.
                Vector3 nextPos = PieceManager.getAroundNoGimmickSpaceRandomly(LastPos, true);

                if (nextPos != PieceManager.nilVector3)
                {
                    // The static gimSwapTime on PieceManager is set to 0.1 seconds before the
                    // wait, so any other reader of that static sees this value as well.
                    PieceManager.gimSwapTime = 0.1f;
                    yield return new WaitForSeconds(PieceManager.gimSwapTime);
                    PieceManager.SwapGimmickPiece(Container, Position, nextPos, moveSpeed, 0f, false);
                    // Waits the swap duration plus 0.01 seconds, so the next step starts only
                    // after this swap's time has elapsed.
                    yield return new WaitForSeconds(moveSpeed + 0.01f);

                }
                else
                {
                    break;
                }
            }

            // As in AnimationEnd, Ready is restored only if no other situation was set during the
            // walk.
            if (Situation == PieceSituation.Moving)
            {
                Situation = PieceSituation.Ready;
            }

            // EndMoving is called whether all steps ran or the walk stopped early.
            EndMoving();

        }
    }

}
/// <summary>
/// ILRuntime cross-binding adaptor whose BaseCLRType is Gimmick. CreateCLRInstance wraps each
/// interpreted instance in an Adaptor that the native side can treat as a Gimmick.
/// </summary>
public class PieceCoreAdapter : ILRuntime.Runtime.Enviorment.CrossBindingAdaptor
{
    public override Type BaseCLRType
    {
        get
        {
            return typeof(GameScene.Object.Gimmick);
        }
    }

    public override Type AdaptorType
    {
        get
        {
            return typeof(Adaptor);
        }
    }

    public override object CreateCLRInstance(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILRuntime.Runtime.Intepreter.ILTypeInstance instance)
    {
        return new Adaptor(appdomain, instance);
    }

    /// <summary>
    /// Overrides forward each call to the interpreted object's method of the same name, boxing any
    /// arguments into an object array. When the script lacks that method, the call does nothing.
    /// </summary>
    class Adaptor : GameScene.Object.Gimmick, ILRuntime.Runtime.Enviorment.CrossBindingAdaptorType
    {
        private ILRuntime.Runtime.Intepreter.ILTypeInstance instance;
        private ILRuntime.Runtime.Enviorment.AppDomain appdomain;

        public Adaptor()
        {

        }

        public Adaptor(ILRuntime.Runtime.Enviorment.AppDomain appdomain, ILRuntime.Runtime.Intepreter.ILTypeInstance instance)
        {
            this.appdomain = appdomain;
            this.instance = instance;
        }

        public ILRuntime.Runtime.Intepreter.ILTypeInstance ILInstance { get { return instance; } }

        public void CallOverrideFunction(string functionName)
        {
            // Lookup is by name and parameter count only. A missing method returns null, and the
            // invoke is skipped.
            ILRuntime.CLR.Method.IMethod method = instance.Type.GetMethod(functionName, 0);
            if (method != null)
            {
                appdomain.Invoke(method, instance, null);
            }
        }

        public void CallOverrideFunction1(string functionName, object val)
        {
            ILRuntime.CLR.Method.IMethod method = instance.Type.GetMethod(functionName, 1);
            if (method != null)
            {
                appdomain.Invoke(method, instance, new object[] { val });
            }
        }

        public void CallOverrideFunction2(string functionName, int val, int val2)
        {
            ILRuntime.CLR.Method.IMethod method = instance.Type.GetMethod(functionName, 2);
            if (method != null)
            {
                appdomain.Invoke(method, instance, new object[] { val, val2 });
            }
        }

        public override string ToString()
        {
            // Resolves which ToString the script type actually uses. If there is none, or it is an
            // interpreted method, the instance's own ToString is returned; otherwise only the
            // type's full name is returned.
            ILRuntime.CLR.Method.IMethod m = appdomain.ObjectType.GetMethod("ToString", 0);
            m = instance.Type.GetVirtualMethod(m);
            if (m == null || m is ILRuntime.CLR.Method.ILMethod)
            {
                return instance.ToString();
            }
            else
            {
                return instance.Type.FullName;
            }
        }

        public override void InitProcess(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        public override void SaveDataFukki()
        {
            CallOverrideFunction("SaveDataFukki");
        }

        public override void EndOfAllAnimation()
        {
            CallOverrideFunction("EndOfAllAnimation");
        }

        public override void MatchDamage(int x, int y)
        {
            CallOverrideFunction2("MatchDamage", x, y);
        }

        public override void Damage(int x, int y)
        {
            CallOverrideFunction2("Damage", x, y);
        }

        public override void PowerDamage(PieceManager.PieceState powerState)
        {
            CallOverrideFunction1("PowerDamage", powerState);
        }

        public override void SkillAction()
        {
            CallOverrideFunction("SkillAction");
        }

        public override void SkillDamage()
        {
            CallOverrideFunction("SkillDamage");
        }

        public override void SkillDamage(int num)
        {
        }

        public override void SkillDelete()
        {
            CallOverrideFunction("SkillDelete");
        }

        public override void SkillWait(int num)
        {
            CallOverrideFunction1("SkillWait", num);
        }

        public override void PieceAction()
        {
            CallOverrideFunction("PieceAction");
        }

        public override void GimmickDamage(GameScene.Object.Piece gim = null)
        {
            CallOverrideFunction1("GimmickDamage", gim);
        }

        public override void GimmickAction()
        {
            CallOverrideFunction("GimmickAction");
        }

        public override void EndOfTurn()
        {
            CallOverrideFunction("EndOfTurn");
        }

        public override void UnlimitedEndOfTurn()
        {
            CallOverrideFunction("UnlimitedEndOfTurn");
        }

        public override void BeginOfTurn()
        {
            CallOverrideFunction("BeginOfTurn");
        }

        public override void AnimCallBack()
        {
            CallOverrideFunction("AnimCallBack");
        }

        public override void AnimCallBack2()
        {
            CallOverrideFunction("AnimCallBack2");
        }

        public override void AnimCallFunc(int param)
        {
            CallOverrideFunction1("AnimCallFunc", param);
        }

        public override void Action()
        {
        }

        public override void FinishMove()
        {
            CallOverrideFunction("FinishMove");
        }

        public override void EndSetFukki()
        {
            CallOverrideFunction("EndSetFukki");
        }
    }
}
