/*
 * Loads a Live2D character for the home or game scene, then animates, draws and voices it.
 * SetLive2d starts modelJsonRead, which runs the loader coroutines one after another: character
 * JSON, moc, texture and atlas layout, idle motion, skill voice, optional pose, then each motion
 * of the scene's tag with its voice and script line. Each asset comes from a cached asset bundle
 * when one exists and is fetched otherwise. The loaders return results through shared fields
 * instead of return values, and isFinish, set only at the end of modelJsonRead, gates Update and
 * OnRenderObject. MotionChange, MotionStart and taps select motions by string key from the tables
 * that loading fills.
 */
using torretroLib;
using GameScene.Manager;
using live2d;
using live2d.framework;
using Live2d;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace multi
{


    /// <summary>
    /// Singleton component: in Awake a second instance removes itself. The loaded model, the motion
    /// queue, the pose and the per-key motion, voice and script tables all live on this one
    /// instance.
    /// </summary>
    public class Live2dController : SingletonMonoBehaviour<Live2dController>
    {
        //TexturePath取得用のPath
        const string path = "Assets/matoriSeason2/Resource/Multi/Resources/live2d/jsonFile/";

        [SerializeField]
        private GameDataManager gameData = null;
        /// <summary>
        /// Stays null until modelJsonRead has built the model from the moc bytes, which is why
        /// every caller here checks it for null.
        /// </summary>
        public Live2DModelUnity Live2dModel
        {
            get { return live2dModel; }
        }
        //モデル名取得
        private string modelName = string.Empty;
        // Live2D Model
        private Live2DModelUnity live2dModel;
        // モーション管理
        private MotionQueueManager motionManager;
        // モーションデータ管理
        private Live2DMotion motion;
        // 表情・属性管理
        private L2DPose pose;
        // カメラ位置合わせ
        private Matrix4x4 live2DCanvasPos;

        [SerializeField]
        private string cardName;
        //initialize終了フラグ
        private bool isFinish;
        /// <summary>
        /// Becomes true only after modelJsonRead has loaded every required asset and started the
        /// idle motion; nothing in this class sets it back to false.
        /// </summary>
        public bool IsFinish
        {
            get { return isFinish; }
        }

        /// <summary>
        /// Motion data keyed by group name, with an index appended when a group holds more than one
        /// motion, e.g. "chainDouble0" and "chainDouble1"; Dictionary.Add throws on a duplicate
        /// key.
        /// </summary>
        private Dictionary<string, TextAsset> mtnFiles = new Dictionary<string, TextAsset>();
        private TextAsset idleMtnFiles;

        private AudioClip skillSound;
        /// <summary>
        /// Uses the same keys as mtnFiles, but only motions whose JSON entry has a sound get an
        /// entry.
        /// </summary>
        private Dictionary<string, AudioClip> soundFiles = new Dictionary<string, AudioClip>();
        private AudioSource audioSource;

        /// <summary>
        /// Combined with |= in SetLive2d and tested with HasFlag and &amp;, so it is treated as a
        /// flag set; setTexture and Update instead compare the whole value with ==
        /// Live2dState.Home.
        /// </summary>
        private Live2dState state;

        private enum TextAssetType
        {
            idle,
            pose,
            motion
        }

        private TextureAtlasLayout layout;
        /// <summary>
        /// Script lines keyed like mtnFiles; modelJsonRead fills it only for the home tag.
        /// </summary>
        private Dictionary<string, string> scriptFiles = new Dictionary<string, string>();

        [SerializeField]
        private Text script = null;

        [SerializeField]
        private Text kanjiName = null;

        /// <summary>
        /// Read from the JSON "idleMotion" value; when it is 1, Update restarts the idle motion
        /// every time the motion queue finishes.
        /// </summary>
        private int idleMotionFlag;

        /// <summary>
        /// Set by setJsonFile, setTextAsset and setSound when a download yields no bundle;
        /// modelJsonRead checks it right after the texture step.
        /// </summary>
        private bool isLoadFailed = false;

        private enum JsonTextType
        {
            chracter,
            layout
        }
        public enum MotionState
        {
            ChainDouble,
            ChainMax,
            Clear,
            Continue,
            Lose,
            MostGameOver,
            Result,
            MinuteByStart,
        }

        /// <summary>
        /// Always equals the number of entries in mtnId, so Random.Range(0, cnt) yields a valid
        /// index into mtnId.
        /// </summary>
        private int cnt = 0;                  //モーション数を数える
        /// <summary>
        /// Holds the last index of a "chainDouble" group that has more than one entry; e.g. three
        /// entries leave it at 2. With a single entry it stays 0, and MotionChange then keeps the
        /// plain key "chainDouble".
        /// </summary>
        private int chainDoubleMaxValue = 0;  //2chainのモーションのときnowchainにMAXだったらLive2dで再生する
        private List<string> mtnId = new List<string>();

        /// <summary>
        /// File names of the idle motion, the pose and each motion, in load order; modelJsonRead
        /// reads the idle motion back as MotPath[0].
        /// </summary>
        private List<string> MotPath = new List<string>();
        private List<string> SoundPath = new List<string>();

        private enum VoiceType
        {
            skill,
            normal
        }

        /// <summary>
        /// DeleteLive2D runs before the singleton check, so even a duplicate clears its tables
        /// before Destroy(this) removes the component (not its GameObject).
        /// </summary>
        private void Awake()
        {
            DeleteLive2D();

            if (this != Instance)
            {
                Destroy(this);
                return;
            }
            // Replaces whatever was assigned in the inspector with the scene-wide game data.
            gameData = SceneDataManager.Instance.GameData;

            //修正を入れているので絶対にいじらないこと
            Live2D.init();

            // motionChange plays the motion voices through this AudioSource on the same
            // GameObject.
            audioSource = GetComponent<AudioSource>();

            if (script != null)
            {
                script.text = string.Empty;
            }
        }

        #region initialize

        /// <summary>
        /// Live2D のセットアップ
        /// </summary>
        /// <param name="cardName">jsonFile名</param>
        /// <param name="state">home or game</param>
        public void SetLive2d(string cardName, Live2dState state, bool isHome = false)
        {
            // cardName names the asset bundle that holds the character JSON.
            this.cardName = cardName;
            // The new state is OR-ed in, so flags set by earlier calls stay set.
            this.state |= state;

            // Loading runs as a coroutine; callers poll IsFinish to learn when the model is ready.
            StartCoroutine(modelJsonRead(this.cardName, isHome));
        }

        #region LoadResource

        //MocFile読み込み
        TextAsset mocFile = null;

        /// <summary>
        /// Loads a prefab named file from the cached bundle or, when none exists, from the file
        /// server, instantiates it and copies the TextAsset from its Live2dMocFile component into
        /// mocFile. It leaves isLoadFailed untouched; modelJsonRead detects failure by finding
        /// mocFile null.
        /// </summary>
        private IEnumerator readMocFile(string file)
        {
            if (File.Exists(DLManager.CachePath + file))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(DLManager.CachePath, file));
                if (bundle)
                {
                    Debug.Log("ストレージからMocFileの読み込み");
                    AssetBundleRequest request = bundle.LoadAssetAsync(file, typeof(GameObject));
                    yield return request;
                    GameObject obj = request.asset as GameObject;
                    // The asset is a prefab, so a copy is instantiated to read the moc TextAsset
                    // from its Live2dMocFile component.
                    GameObject newObj = Instantiate(obj.gameObject);
                    mocFile = newObj.GetComponent<Live2dMocFile>().MocFile;
                    //アセットバンドルのアンロード
                    bundle.Unload(false);
                }
            }
            else
            {
                string fullPath = SingletonMonoBehaviour<DLManager>.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(file));
                using (WWW www = new WWW(fullPath))
                {
                    yield return www;
                    Debug.Log("ストレージからMocFileの読み込み");
                    AssetBundle bundle = www.assetBundle;
                    if (bundle == null)
                    {
                        // The coroutine ends without assigning mocFile.
                        Debug.LogError("Live2DController: ");
                        print("Fail to Load: " + file);
                        yield break;
                    }
                    AssetBundleRequest request = bundle.LoadAssetAsync(file, typeof(GameObject));
                    yield return request;
                    GameObject obj = request.asset as GameObject;
                    GameObject newObj = Instantiate(obj.gameObject);
                    mocFile = newObj.GetComponent<Live2dMocFile>().MocFile;
                    //アセットバンドルのアンロード
                    bundle.Unload(false);
                }
            }
        }

        TextAsset jsonFile;

        private IEnumerator setJsonFile(string file, JsonTextType type)
        {
            if (File.Exists(DLManager.CachePath + file))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(DLManager.CachePath, file));
                if (bundle != null)
                {
                    switch (type)
                    {
                        case JsonTextType.chracter:
                            jsonFile = bundle.LoadAsset<TextAsset>(string.Format("{0}.json", file));
                            break;
                        case JsonTextType.layout:
                            layoutJson = bundle.LoadAsset<TextAsset>(string.Format("{0}.json", file));
                            break;
                    }
                    bundle.Unload(false);
                }
            }
            else
            {
                string fullPath = SingletonMonoBehaviour<DLManager>.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(file));
                using (WWW www = new WWW(fullPath))
                {
                    yield return www;
                    AssetBundle bundle = www.assetBundle;
                    if (bundle != null)
                    {
                        switch (type)
                        {
                            case JsonTextType.chracter:
                                jsonFile = bundle.LoadAsset<TextAsset>(string.Format("{0}.json", file));
                                break;
                            case JsonTextType.layout:
                                layoutJson = bundle.LoadAsset<TextAsset>(string.Format("{0}.json", file));
                                break;
                        }
                        // The raw downloaded bytes are cached, so later calls load the bundle from
                        // disk.
                        DLManager.CacheSave(file, www.bytes);
                        bundle.Unload(false);
                    }
                    else
                    {
                        Debug.LogError("Live2dController: ");
                        Debug.Log("Fail to Load: " + file);
                        isLoadFailed = true;
                    }
                }
            }
        }

        TextAsset layoutJson;
        private IEnumerator setTextAsset(string file, TextAssetType type,string key=null)
        {
            if (File.Exists(DLManager.CachePath + file))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(DLManager.CachePath, file));
                if (bundle)
                {
                    switch (type)
                    {
                        case TextAssetType.idle:
                            idleMtnFiles = bundle.LoadAsset<TextAsset>(string.Format("{0}.bytes", file));
                            break;
                        case TextAssetType.pose:
                            poseMtn = bundle.LoadAsset<TextAsset>(string.Format("{0}.json", file));
                            break;
                        case TextAssetType.motion:
                            mtnFiles.Add(key, bundle.LoadAsset<TextAsset>(string.Format("{0}.bytes", file)));
                            break;
                    }
                    bundle.Unload(false);
                }
            }
            else
            {
                string fullPath = SingletonMonoBehaviour<DLManager>.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(file));
                using (WWW www = new WWW(fullPath))
                {
                    yield return www;
                    AssetBundle bundle = www.assetBundle;
                    if (bundle != null)
                    {
                        switch (type)
                        {
                            case TextAssetType.idle:
                                idleMtnFiles = bundle.LoadAsset<TextAsset>(string.Format("{0}.bytes", file));
                                break;
                            case TextAssetType.pose:
                                poseMtn = bundle.LoadAsset<TextAsset>(string.Format("{0}.json", file));
                                break;
                            case TextAssetType.motion:
                                mtnFiles.Add(key, bundle.LoadAsset<TextAsset>(string.Format("{0}.bytes", file)));
                                break;
                        }
                        DLManager.CacheSave(file, www.bytes);
                        bundle.Unload(false);
                    }
                    else
                    {
                        Debug.LogError("Live2dController : ");
                        print("Fail to Load: " + file);
                        isLoadFailed = true;
                    }
                }
            }
        }

        Texture2D texturesPath = null;

        string TexturePath = "";
        string LayoutPath = "";
        public float live2DMotionDuration = 0;
        /// <summary>
        /// texturesPath receives the Texture2D itself, not a path. The cache check uses
        /// GameData.CachePath rather than DLManager.CachePath. isManga is true only when state
        /// equals Home exactly, and it is passed on to WWWTexture2DLoad.
        /// </summary>
        private IEnumerator setTexture(string file, bool isHome = false)
        {
            Debug.Log("Live2dTextureName : " + file);

            bool isManga = (state == Live2dState.Home ? true : false);

            if (File.Exists(SceneDataManager.Instance.GameData.CachePath + file))
            {
                Debug.Log("キャッシュから取り出す");
                AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(SceneDataManager.Instance.GameData.CachePath, file));
                texturesPath = bundle.LoadAsset<Texture2D>(string.Format("{0}.png", file));
                bundle.Unload(false);

                yield break;
            }

            // A texture not found in the cache is fetched through LoadManga, and the coroutine's
            // last yielded value is taken as the texture.
            // LoadManga is switched on first, as the other callers do (team select leaves it off), since its gauge runs on it.
            SceneDataManager.Instance.LoadManga.gameObject.SetActive(true);
            IEnumerator coroutine = SceneDataManager.Instance.LoadManga.WWWTexture2DLoad(file, isManga);
            yield return StartCoroutine(coroutine);
            texturesPath = (Texture2D)coroutine.Current;
        }

        private IEnumerator setSound(string file, VoiceType type, string key=null)
        {
            if (File.Exists(DLManager.CachePath + file))
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(DLManager.CachePath, file));
                if (bundle)
                {
                    switch (type)
                    {
                        case VoiceType.skill:
                            skillSound = bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", file));
                            break;
                        case VoiceType.normal:
                            soundFiles.Add(key,bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", file)));
                            break;
                    }
                    bundle.Unload(false);
                }
            }
            else
            {
                string fullPath = SingletonMonoBehaviour<DLManager>.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(file));
                using (WWW www = new WWW(fullPath))
                {
                    yield return www;
                    AssetBundle bundle = www.assetBundle;
                    if (bundle != null)
                    {
                        switch (type)
                        {
                            case VoiceType.skill:
                                Debug.Log("<color=blue>Skill音声をサーバーDL</color>");
                                skillSound = bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", file));
                                break;
                            case VoiceType.normal:
                                Debug.Log("voice_fileName : " + file);
                                Debug.Log("<color=blue>Normal音声をサーバーDL</color>");
                                soundFiles.Add(key,bundle.LoadAsset<AudioClip>(string.Format("{0}.mp3", file)));
                                break;
                        }
                        DLManager.CacheSave(file, www.bytes);
                        bundle.Unload(false);
                    }
                    else
                    {
                        Debug.LogError("Live2dController: ");
                        print("Fail to Load: " + file);
                        isLoadFailed = true;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears the loaded assets and the motion and voice tables; live2dModel, isFinish,
        /// scriptFiles, mtnId, cnt and the path lists keep their values.
        /// </summary>
        public void DeleteLive2D()
        {
            mocFile = null;
            idleMtnFiles = null;
            poseMtn = null;
            mtnFiles.Clear();
            texturesPath = null;
            skillSound = null;
            soundFiles.Clear();
        }

        TextAsset poseMtn;

        /// <summary>
        /// Each step waits for its loader coroutine and then checks the field that loader fills. A
        /// missing character JSON, moc or texture ends loading early with isFinish still false,
        /// while a missing layout only skips the atlas mapping.
        /// </summary>
        private IEnumerator modelJsonRead(string cardName, bool isHome = false)
        {
            // Cleared first, so the null check below reflects this load and not a value left from
            // an earlier call.
            jsonFile = null;

            //読み込む jsonFileのPath指定
            yield return StartCoroutine(setJsonFile(cardName, JsonTextType.chracter));

            if (jsonFile == null)
            {
                yield break;
            }

            // The code below reads these keys from the parsed JSON: modelName, textures, idle,
            // charaName, skill, pose, idleMotion, kanjiName and motions.
            JsonData jsonS = JsonMapper.ToObject(jsonFile.ToString());

            modelName = (string)jsonS["modelName"];

            // mocファイルを指定
            yield return StartCoroutine(readMocFile("moc_" + modelName + "_prefab"));

            if (mocFile != null)
            {
                // The model is built from the raw moc bytes.
                live2dModel = Live2DModelUnity.loadModel(mocFile.bytes);
            }
            else
            {
                yield break;
            }

            //VRAMにロードするためのスピード
            // UNITY_OPENGL_ERROR: GL_INVALID_OPERATION: Framebuffer is not complete.
            live2dModel.setRenderMode(Live2D.L2D_RENDER_DRAW_MESH);

            //renderingOrderを設定(Box2D Effector)
            live2dModel.setLayer(8);

            // The bundle name is the "textures" value with a "tex_" prefix; e.g. a value of x
            // gives "tex_x".
            TexturePath = "tex_" + jsonS["textures"].ToString();

            yield return StartCoroutine(setTexture(TexturePath));
            if (isLoadFailed) { yield break; }

            if (texturesPath != null)
            {
                // The whole atlas goes into texture slot 0, and setTextureMap below maps every
                // atlas frame into that slot.
                live2dModel.setTexture(0, texturesPath);

                // For a modelName of m, the layout bundle is "m_layout".
                LayoutPath = modelName + "_layout";
                yield return StartCoroutine(setJsonFile(LayoutPath, JsonTextType.layout));

                if (layoutJson != null)
                {
                    layout = TextureAtlasLayout.loadJson(layoutJson.bytes);
                    // Frame i becomes source texture index i of the model, mapped to its rectangle
                    // inside atlas slot 0.
                    List<TextureLayout> frames = layout.getFrames();
                    for (int i = 0; i < frames.Count; i++)
                    {
                        TextureLayout tl = frames[i];
                        setTextureMap(i, 0, layout.width, layout.height,
                                      tl.srcWidth, tl.srcHeight,
                                      tl.x, tl.y,
                                      tl.trimX, tl.trimY);
                    }
                }
            }
            else
                yield break;

            //待機モーション
            MotPath.Add(modelName + "_" + jsonS["idle"]);
            // The idle motion is the first entry in MotPath, and it is read from there by index 0.
            yield return StartCoroutine(setTextAsset(MotPath[0], TextAssetType.idle));

            //--ボイス
            //スキル音声
            yield return StartCoroutine(setSound(jsonS["charaName"] + "_" + jsonS["skill"], VoiceType.skill));
            // SoundPath records the bundle names of the loaded voices, starting with the skill
            // voice.
            SoundPath.Add(jsonS["charaName"] + "_" + jsonS["skill"]);

            //ポーズ
            if (jsonS["pose"].ToString() != string.Empty)
            {
                //ポーズ
                yield return StartCoroutine(setTextAsset(modelName + "_" + jsonS["pose"], TextAssetType.pose));
                // The pose is loaded only when the JSON "pose" value is a non-empty string, and it
                // is parsed from the text of poseMtn.
                MotPath.Add(modelName + "_" + jsonS["pose"]);

                //ポーズJsonデータ生成
                char[] posebuf = poseMtn.text.ToCharArray();
                pose = L2DPose.load(posebuf);
            }

            // Only the value 1 turns on the idle loop in Update.
            idleMotionFlag = (int)jsonS["idleMotion"];

            //モーション読み込み
            //homeシーンか gameシーンかで変更
            string tag = (state.HasFlag(Live2dState.Game) ? "game" : "home");

            // The kanjiName label is filled only in the home scene.
            if (tag == "home") {
                if (jsonS["kanjiName"] != null)
                {
                    kanjiName.text = jsonS["kanjiName"].ToString();
                }
            }

            // Motions are grouped under motions.<tag>; each key is a group name holding an array
            // of entries with a "file" value and optional "sound" and "script" values.
            foreach (string mtnkey in jsonS["motions"][tag].Keys)
            {
                string groupName = mtnkey.ToString();

                if (tag == "home")
                {
                    // Home loads only the "every" group and the group whose name matches
                    // gameData.NowHourName; groups for other hours are skipped.
                    if (groupName != "every" && groupName != gameData.NowHourName)
                    {
                        continue;
                    }
                }

                int num = jsonS["motions"][tag][groupName].Count;

                JsonData motionPath = jsonS["motions"][tag][groupName];

                int motionNum = motionPath.Count;

                for (int i = 0; i < motionNum; i++)
                {
                    JsonData data = motionPath[i];
                    JsonData name = data["file"];
                    // With num > 1 this runs for each index, so chainDoubleMaxValue ends as the
                    // group's last index.
                    if ((num > 1) && (groupName == "chainDouble"))
                    {
                        chainDoubleMaxValue = i;
                    }

                    // A single-entry group keeps its bare name as the key; a two-entry
                    // "chainDouble" group gets "chainDouble0" and "chainDouble1". MotionChange
                    // relies on this naming.
                    var groupCount = num <= 1 ? groupName : groupName + i;
                    yield return StartCoroutine(setTextAsset(modelName + "_" + name, TextAssetType.motion, groupCount));
                    MotPath.Add(modelName + "_" + name);
                    mtnId.Add(groupCount);

                    // The voice bundle is named from charaName and the motion file name; the
                    // "sound" value itself is only tested for null.
                    if (data["sound"] != null)
                    {
                        yield return StartCoroutine(setSound("" + jsonS["charaName"].ToString() + "_" + name, VoiceType.normal,groupCount));
                        SoundPath.Add("" + jsonS["charaName"].ToString() + "_" + name);
                    }

                    if (tag == "home")
                    {
                        if (data["script"] != null)
                        {
                            // The script line is stored under the same key as the motion, so
                            // motionChange can show it when that motion plays.
                            scriptFiles.Add(groupCount, data["script"].ToString());
                        }
                    }

                    // Counts motions across all loaded groups, keeping cnt equal to mtnId.Count.
                    cnt++;
                }
            }

            //モーションの初期化
            motionManager = new MotionQueueManager();

            // The idle motion is started before isFinish is set, so the model is animating as soon
            // as Update runs.
            motion = Live2DMotion.loadMotion(idleMtnFiles.bytes);
            motionManager.startMotion(motion, false);

            //位置調整
            float modelwidth = live2dModel.getCanvasWidth();
            // Maps a square canvas of the model's width, with y flipped so that it grows downward;
            // e.g. a width of 1280 maps x 0..1280 and y 1280..0 onto clip space.
            live2DCanvasPos = Matrix4x4.Ortho(0f, modelwidth, modelwidth, 0f, -50f, 50f);

            // isFinish is set one frame end later, after the model's first frame.
            yield return new WaitForEndOfFrame();

            isFinish = true;

        }

        #endregion

        #region update
        /// <summary>
        /// The model matrix is recomputed on every render from the transform and the canvas
        /// projection. In edit mode the model is updated and drawn here directly. In play mode the
        /// motion and then the pose parameters are applied, but drawing happens here only in
        /// DRAW_MESH_NOW mode; modelJsonRead chose DRAW_MESH, so Update draws.
        /// </summary>
        void OnRenderObject()
        {
            if (!isFinish)
                return;

            if(live2dModel == null)
            {
                return;
            }

            live2dModel.setMatrix(transform.localToWorldMatrix * live2DCanvasPos);

            if (Application.isPlaying == false)
            {
                live2dModel.update();
                live2dModel.draw();
                return;
            }

            // Motion parameters are applied first and the pose afterward, so the pose's part
            // settings act on the motion's result.
            motionManager.updateParam(live2dModel);

            if (pose != null)
            {
                pose.updateParam(live2dModel);
            }

            if (live2dModel.getRenderMode() == Live2D.L2D_RENDER_DRAW_MESH_NOW)
            {
                live2dModel.draw();
            }
        }

        /// <summary>
        /// Picks a random key from every loaded motion, across all groups, and plays it.
        /// </summary>
        public void MotionStart()
        {
            Debug.Log("MotionStart");
            int num = Random.Range(0,cnt);
            motionChange(mtnId[num]);
        }

        /// <summary>
        /// Public entry that takes a motion key; null-checks the model, then expands "chainDouble"
        /// into an indexed key when that group had several entries. E.g. with chainDoubleMaxValue
        /// 2, Random.Range(0, 3) yields 0 to 2 and gives keys such as "chainDouble1". A
        /// single-entry group keeps its bare key.
        /// </summary>
        public void MotionChange(string key)
        {
            if (live2dModel == null)
            {
                return;
            }

            //2chainダブルのとき
            if (key == "chainDouble" && chainDoubleMaxValue != 0)
            {
                int num = Random.Range(0, chainDoubleMaxValue+1);
                key = "chainDouble" + num;
            }
            motionChange(key);
        }

        /// <summary>
        /// Plays the motion stored under fileName and, when the key has one, its voice and script
        /// line. An unknown key returns without changing anything.
        /// </summary>
        private void motionChange(string fileName)
        {
            if (live2dModel == null)
            {
                return;
            }

            TextAsset file;

            if(mtnFiles.TryGetValue(fileName,out file))
            {
                file = mtnFiles[fileName];
            }
            else
            {
                return;
            }
            
            motion = Live2DMotion.loadMotion(file.bytes);
            motionManager.startMotion(motion, false);

            // A motion key without a sound entry plays no voice.
            if (soundFiles.ContainsKey(fileName))
            {
                Debug.Log("sound : " + soundFiles[fileName]);
                audioSource.clip = soundFiles[fileName];
                audioSource.Play();
                Debug.Log("audio : " + audioSource);
                if(audioSource == null)
                {
                    return;
                }
                // Callers can read live2DMotionDuration to time the motion by its voice; it
                // changes only when a voice plays and otherwise keeps its previous value.
                live2DMotionDuration = audioSource.clip.length;
            }

            // As with sounds, a script line is shown only when one exists for the key; in the game
            // scene a line is shown only for the "result" motion.
            if (scriptFiles.ContainsKey(fileName))
            {
                // In the home scene every script line is shown.
                if (SceneLoadManager.Instance.CurScene == SceneState.Home)
                {
                    script.text = scriptFiles[fileName];
                }
                else if (SceneLoadManager.Instance.CurScene == SceneState.Game)
                {
                    if (fileName == "result")
                    {
                        script.text = scriptFiles[fileName];
                    }
                }
            }
        }

        /// <summary>
        /// Runs its steps in a fixed order: it returns until idle data, isFinish and the model are
        /// all present, then advances and draws the model, waits for the home scene to be ready,
        /// loops the idle motion and last handles taps.
        /// </summary>
        void Update()
        {
            //更新中の場合は return
            if (idleMtnFiles == null)
                return;

            if (!isFinish) return;

            if(live2dModel == null)
            {
                return;
            }

            live2dModel.update();

            // modelJsonRead set DRAW_MESH mode, so the model is drawn here and not in
            // OnRenderObject.
            if (live2dModel.getRenderMode() == Live2D.L2D_RENDER_DRAW_MESH)
            {
                live2dModel.draw();
            }

            //更新中
            if (state == Live2dState.Home)
            {
                //home画面が準備できていなかったら
                if (!HomeSceneManager.isFinish) {
                    // The model keeps animating and drawing, but the idle loop and taps wait until
                    // the home scene reports it is ready.
                    Debug.Log("isFinish待機中");
                    return;
                }
            }

            // The idle motion restarts only when idleMotionFlag is 1 and the queue has finished,
            // which includes the end of any touch or event motion.
            if (motionManager != null && motionManager.isFinished() && idleMotionFlag == 1)
            {
                motion = Live2DMotion.loadMotion(idleMtnFiles.bytes);
                motionManager.startMotion(motion, false);
            }

            #region タッチ時のモーション
            // A tap counts only when the world point under the pointer overlaps a 2D collider on a
            // GameObject named exactly "Live2dModel".
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 mouseBeforePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                Collider2D hit = Physics2D.OverlapPoint(mouseBeforePosition);

                if (hit && "Live2dModel" == hit.transform.gameObject.name)
                {
                    // In the game state, a tap fires the leader sub-skill only while the game is
                    // playing; in home it plays a random motion, as MotionStart does.
                    if ((state & Live2dState.Game) != 0 && GameManager.CheckState(GameState.Playing))
                    {
                        SkillManager.skillMana.LeaderSubSkill();
                    }
                    else if ((state & Live2dState.Home) != 0)
                    {
                        int num = Random.Range(0, cnt);
                        motionChange(mtnId[num]);
                    }
                }
            }

            #endregion
        }

        // テクスチャマップの設定
        private void setTextureMap(
            int srcIndex, int dstIndex,       // SDK: IDオフセット
            int atlasW, int atlasH,           // アトラス(atlas)サイズ
            int srcW, int srcH,               // パーツ(Layer Image)本来サイズ
            int x, int y, int trimX, int trimY// アトラス(atlas)上の位置、トリミング・オフセット値
            )
        {
            // テクスチャに合わせて倍率を変える
            float texRatioW = ((float)srcW/(float)atlasW);    // テクスチャ倍率[X]
            // Each ratio is the part's size as a fraction of the atlas, and each offset is the
            // trimmed position divided by the atlas size; e.g. srcW 256 in a 1024 atlas gives
            // 0.25, and x 300 with trimX 44 gives 256/1024 = 0.25.
            float texRatioH = ((float)srcH/(float)atlasH); // テクスチャ倍率[Y]
            float tempX = ((float)(x-trimX)/(float)atlasW); // テクスチャ取得元X位置
            float tempY = ((float)(y-trimY)/(float)atlasH);  // テクスチャ取得元Y位置

            // srcIndex chooses the model texture index to remap, and dstIndex the texture slot
            // that holds the atlas.
            live2dModel.setTextureMap(srcIndex, dstIndex, texRatioW, texRatioH, tempX, tempY, false);
        }

        #endregion
    }
}
