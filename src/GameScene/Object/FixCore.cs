/*
 * Base class for fixed board cells, holding the behaviour behind a FixGimmick MonoBehaviour
 * container. Most properties forward straight to fields on Container, so Container must be set
 * before they are read, and Instance must be set before Position is written. FixGimmick creates a
 * subclass, assigns Instance and Container, then calls Init, which loads the container's sound
 * clips before running the subclass's InitProcess. BeginOfTurnCore and EndOfTurnCore wrap the
 * virtual turn hooks, and the other virtual methods are empty hooks for subclasses to override.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Object
{
    public class FixCore
    {
        #region PublicValue

        public bool noPar; // パーティクル演出無効用
        public string[] audioName; // 音の名前
        //システムで使用する変数（デバッグ用）
        public int[] sozai = new int[5];

        #endregion

        #region Field

        private GameObject instace;
        private FixGimmick container;
        protected bool dead;
        /// <summary>
        /// endCheck lets EndOfTurn run at most once between BeginOfTurnCore calls.
        /// </summary>
        protected bool endCheck;

        #endregion

        #region PublicMethod

        public Sprite[] mySprites
        {
            // Reads and writes the container's sprite array, so changes here are seen by the
            // FixGimmick too.
            get => Container.mySprites;
            set => Container.mySprites = value;
        }

        /// <summary>
        /// インスタンスとコンテナの取得
        /// </summary>
        public GameObject Instance
        {
            get => instace;
            set => instace = value;
        }

        public FixGimmick Container
        {
            get => container;
            set => container = value;
        }

        /// <summary>
        /// スプライトレンダーの取得
        /// </summary>
        public SpriteRenderer Render
        {
            get => container.render;
            set => container.render = value;
        }

        /// <summary>
        /// 位置の取得
        /// </summary>
        public Vector3 Position
        {
            get
            {
                // Returns zero when no instance is attached. The setter, however, needs Instance
                // to be set.
                if (instace != null)
                    return instace.transform.localPosition;
                return Vector3.zero;
            }
            set => instace.transform.localPosition = value;
        }

        /// <summary>
        /// クラスの番号
        /// </summary>
        public PieceManager.PieceClass PieceClass
        {
            get => container.pieceClass;
            set => container.pieceClass = value;
        }

        public GimmickManager.FixGimmickState State
        {
            get => container.state;
            set => container.state = value;
        }

        /// <summary>
        /// ステート
        /// </summary>
        public int Type
        {
            get => container.Type;
            set => container.Type = value;
        }

        /// <summary>
        /// 体力用のHp
        /// </summary>
        public int Hp
        {
            get => container.hp;
            set => container.hp = value;
        }

        /// <summary>
        ///　idの取得
        /// </summary>
        public int Id
        {
            get => container.Id;
            set => container.Id = value;
        }

        /// <summary>
        ///　スコア取得用の変数
        /// </summary>
        public int Acquisition
        {
            get => container.acquisition;
            set => container.acquisition = value;
        }

        /// <summary>
        /// 射程距離
        /// </summary>
        public int Witdh
        {
            // Reads the static board width from Grid, so every cell gets the same value.
            get => Grid.Width;
        }

        /// <summary>
        /// パーティクルの配列
        /// </summary>
        public int[] Pa
        {
            get => container.pa;
        }

        /// <summary>
        /// ターゲットの配列
        /// </summary>
        public int[] Tg
        {
            get => container.tg;
        }

        public virtual void InitProcess(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
        }

        public void Init(Vector2 pos, PieceDataManager.PieceDataStruct data)
        {
            // Sounds are loaded first so that InitProcess can already call PlaySound.
            LoadSECo();
            InitProcess(pos, data);
        }

        public void BeginOfTurnCore()
        {
            endCheck = false;
            BeginOfTurn();
        }

        public void EndOfTurnCore()
        {
            // When the save-data schema instance exists and both aru and setNotOver are set, the
            // whole end-of-turn step is skipped, including UnlimitedEndOfTurn.
            if (TorretroSaveDataSchema.instance != null)
            {
                if(TorretroSaveDataSchema.instance.aru)
                {
                    if (TorretroSaveDataSchema.instance.setNotOver) return;
                }
            }
            // UnlimitedEndOfTurn runs on every call that gets this far, before the once-per-turn
            // guard; only EndOfTurn is limited.
            UnlimitedEndOfTurn();
            if (endCheck) return;
            endCheck = true;
            EndOfTurn();
        }

        public void SaveDataSet()
        {
            SaveDataFukki();
        }

        public virtual void SaveDataFukki()
        {
        }

        public virtual void EndOfAllAnimation()
        {
        }

        void LoadSECo()
        {
            // Copies the container's clip names, which must not be null because Length is read
            // next.
            audioName = Container.audioName;
            // Asks PieceManager to fetch each named clip so that PlaySound can find it later.
            for (var i = 0; i < audioName.Length; ++i) PieceManager.action.GetPieceAudio(audioName[i]);
        }

        /// <summary>
        /// サウンドエフェクトを出す場所
        /// </summary>
        public void PlaySound(int sourceNum, int clipNum)
        {
            // When clipNum is out of range, the clip name falls back to "dummy"; a clip named "-"
            // plays nothing.
            string soundClip = "dummy";
            if (audioName.Length > clipNum) soundClip = audioName[clipNum];
            if (soundClip == "-")return;
            // The source key joins the container's className with sourceNum. For example,
            // sourceNum 0 appends "0" to the className.
            PieceManager.action.PlaySound(Container.className + sourceNum.ToString(), soundClip);
        }

        /// <summary>
        /// ダメージ
        /// </summary>
        public virtual void MatchDamage(int x, int y)
        {
        }

        /// <summary>
        /// ダメージ
        /// </summary>
        public virtual void Damage(int x, int y)
        {
        }

        /// <summary>
        /// 直接攻撃
        /// </summary>
        public virtual void PowerDamage()
        {
        }

        /// <summary>
        /// スキルアクション
        /// </summary>
        public virtual void SkillAction()
        {
        }

        /// <summary>
        /// スキルによるダメージ
        /// </summary>
        public virtual void SkillDamage()
        {
        }

        /// <summary>
        /// スキルによるダメージ
        /// </summary>
        public virtual void SkillDamage(int num)
        {
        }

        /// <summary>
        /// スキルによる消し
        /// </summary>
        public virtual void SkillDelete()
        {
        }

        /// <summary>
        /// スキルによるダメージ後の待機
        /// </summary>
        public virtual void SkillWait(int num)
        {
        }

        /// <summary>
        /// ピースのアクション
        /// </summary>
        public virtual void PieceAction()
        {
        }

        /// <summary>
        /// やくものダメージ
        /// </summary>
        public virtual void GimmickDamage(Piece gim = null)
        {
        }

        /// <summary>
        /// やくものアクション
        /// </summary>
        public virtual void GimmickAction()
        {
        }

        /// <summary>
        /// ターン終了時のメソッド
        /// </summary>
        public virtual void EndOfTurn()
        {
        }

        /// <summary>
        /// リミット無くす用
        /// </summary>
        public virtual void UnlimitedEndOfTurn()
        {
        }

        /// <summary>
        /// ターン開始時のメソッド
        /// </summary>
        public virtual void BeginOfTurn()
        {
        }

        /// <summary>
        /// アニメーションのコール用
        /// </summary>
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

        public virtual void EndSetFukki()
        {
        }
        #endregion
    }
}
