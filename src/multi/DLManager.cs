/*
 * Downloads and caches the game's remote data at startup. It first reads a manifest whose lines
 * set the API path, the data base URL and the names of an update table and a scenario list, then
 * loads the CSV tables those names point to, and finally loads the asset bundle files the tables
 * list. LoadManifest must run first, because the later loaders build their URLs from values its
 * handlers set. StartDLProcess then compares the update table with local files to build a download
 * queue, and StartDownLoad drains that queue through a fixed pool of DownLoadFile slots. Table
 * copies go to the persistent data folder and their eras to PlayerPrefs. A network error shows the
 * update window and stops every coroutine on this behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using torretroLib;
using System;
using System.Text;
using System.IO;

namespace multi
{
    /// <summary>
    /// Kept alive across scenes as a singleton. Any second instance destroys its own game object in
    /// Awake before registering anything.
    /// </summary>
    public class DLManager : SingletonMonoBehaviour<DLManager>
    {
        //ニフティホスティングのURL
        private const string niftyURL = "https://product.game-api.example/assets/";
        private const string dropBoxURL = "https://dl.dropboxusercontent.com/u/000000000/";
        //参照するファイルのリスト

        private static Dictionary<string, UpdateFileData> fileTable = new Dictionary<string, UpdateFileData>();

        /// <summary>
        /// Relative folder that the second manifest handler turns into an absolute URL by
        /// prepending the base URL. Each call prepends the base again, so the value is only correct
        /// after a single LoadManifest.
        /// </summary>
        private string aws_dataFile = "stamyDataFile/";

        /// <summary>
        /// URL builders indexed by DLURLType, in the order Awake adds them.
        /// </summary>
        private List<Func<string>> urlType       = new List<Func<string>>();

        private List<Action<string>> manifestType   = new List<Action<string>>();

        private List<Func<string, string, bool>> normalDLType = new List<Func<string, string, bool>>();

        /// <summary>
        /// Version checkers indexed by the DLFileType value passed to LoadCacheOrDownLoad. Their
        /// order must match the enum: API, Manifest, UpdateFile, ScenarioFile.
        /// </summary>
        private List<Func<string, WWW, IEnumerator>> versionCheckProcess = new List<Func<string, WWW, IEnumerator>>();

        /// <summary>
        /// Download queue built by StartDLProcess and grown by TimeOut. StartDownLoad clears it
        /// when it finishes.
        /// </summary>
        private List<DLFileInfo> dlInfo = new List<DLFileInfo>();

        private string[] dlType;

        public int SucessDLCount { get; set; }

        /// <summary>
        /// Number of parallel DownLoadFile slots. Awake replaces the initial value with 3.
        /// </summary>
        private int dlObjCount = 15;

        public static int DLMaxCount;

        /// <summary>
        /// Raised each time StartDownLoad starts a slot. StartDownLoad waits while it is at or
        /// above the slot count.
        /// </summary>
        public static int ActiveCount { get; set; }

        /// <summary>
        /// Set true by StartDLProcess when nothing needs downloading, otherwise by StartDownLoad
        /// once every slot is idle.
        /// </summary>
        public static bool isDLFinish { get; private set; }

        public static string CachePath { get; private set; }

        public static string PersistentPath { get; private set; }

        public static string FileServerPath { get; private set; }

        public static string AwsURL { get; private set; }

        public static string Aws_Csv { get; private set; }

        private string platform = "OSX/";

        private string updateFileTable ="updateFileTable.csv";

        private string scenarioFile = "scenario.txt";

        private static string dataCachePath;

        private static string APIPath;

        /// <summary>
        /// Set by the first manifest handler. It selects the debug CSV folder in the second
        /// handler.
        /// </summary>
        private bool isStamayDebug = false;

        /// <summary>
        /// Table types skipped by the cache scan in StartDLProcess while the "tryUpateFile"
        /// PlayerPrefs flag is 0. Files of these types are neither deleted nor queued on that pass.
        /// </summary>
        private List<string> notCheckerFileType = new List<string>()
        {
            "card_iconl",
            "card_iconl_name",
            "live2d_layout",
            "live2d_motion",
            "live2d_voice",
            "Stage",
            "live2d_texture",
            "Card",
            "skill_icon",
            "card_icons",
            "dialogue_character",
            "puzzle_tutorial",
            "json_file",
            "dialogue_cutin",
            "dialogue_script",
            "loading_manga",
            "dialogue_background",
            "Load",

        };

        /// <summary>
        /// Path and type of the last LoadCacheOrDownLoad request that failed. As a struct field it
        /// is modified in place.
        /// </summary>
        private memet mem;

        /// <summary>
        /// Old version of each file, read from the previously stored update table when a newer era
        /// arrives. StartDLProcess deletes cached files whose version changed and then clears this
        /// map.
        /// </summary>
        private Dictionary<string, int> updateFile_overVersion2 = new Dictionary<string, int>();

        /// <summary>
        /// True when no local update table existed before this session's download. It forces the
        /// cache check window and the full version check in StartDLProcess.
        /// </summary>
        private bool lostUpdateFile;

        /// <summary>
        /// Downloaded bytes and era of a newer update table. They are held here by
        /// updateFileVersionCheck and written to disk only after StartDLProcess has used the old
        /// table for comparison.
        /// </summary>
        private byte[] newUpdateFile;

        private int newEra;

        void Awake()
        {
            // Set before the singleton check, so every instance that wakes applies it.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            if (this != Instance)
            {
                Destroy(this.gameObject);
                return;
            }

            DontDestroyOnLoad(this.gameObject);

            // Manifest URL, with the app version in the file name so that each build reads its own
            // manifest.
            urlType.Add(()=> 
            {
                string veriosn = VersionCheck.GetAppVersion();
                Debug.Log("Manifest URL : " + niftyURL + "Manifest/Manifest_" + veriosn + ".txt");
                return niftyURL + "Manifest/Manifest_" + veriosn + ".txt";
            });

            urlType.Add(()=> 
            {
                return aws_dataFile;
            });

            urlType.Add(() =>
            {
                return aws_dataFile + "CSV/";
            });

            // First manifest line. Release builds take the API path from the line itself. Any
            // other bundle identifier ignores the line and uses a fixed dev or test path, and also
            // turns on isStamayDebug.
            manifestType.Add((name) =>
            {
                if (Application.bundleIdentifier != "com.colyinc.standMyHeroes")
                {
                    if (Application.bundleIdentifier == "com.colyinc.standMyHeroesDebug")
                    {
                        APIPath = "https://dev.game-api.example/index.php/game/";

                        isStamayDebug = true;
                    }
                    else
                    {
                        APIPath = "https://test.game-api.example/index.php/game/";

                        isStamayDebug = true;
                    }
                }
                else
                {
                    APIPath = name;
                    isStamayDebug = false;
                }

                Debug.Log("APIPath : " + APIPath);
                SceneDataManager.Instance.GameData.APIURL = APIPath;
            });

            // Second manifest line: the base URL. Aws_Csv points at the debug CSV folder when the
            // first handler marked the build as debug.
            manifestType.Add((name) =>
            {
                AwsURL = name;

                aws_dataFile = AwsURL + aws_dataFile;

                var csvPath = isStamayDebug ? "stamyDataFile/CSVDebug/" : "stamyDataFile/CSV/";

                Aws_Csv = AwsURL + csvPath;
            });

            manifestType.Add((name) =>
            {
                updateFileTable = name;
            });

            manifestType.Add((name) =>
            {
                scenarioFile = name;
            });

            // API type has no checker. It returns null instead of a coroutine, so
            // LoadCacheOrDownLoad is not given DLFileType.API in the shown code.
            versionCheckProcess.Add((filePath, www) =>
            {
                //API取得の場合は無し
                return null;
            });

            versionCheckProcess.Add((filePath, www) =>
            {
                return manifestVersionCheck(filePath, www);
            });

            versionCheckProcess.Add((filePath, www) =>
            {
                return updateFileVersionCheck(filePath, www);
            });

            versionCheckProcess.Add((filePath, www) =>
            {
                return scenariofileVersionChecker(filePath, www);
            });

            dlType = new string[] { "_manifest.txt", ".csv" };

            // CachePath is reassigned to PersistentPath below. As a result, cached bundles,
            // downloaded tables and the update table copy all live in the persistent data folder.
            dataCachePath = Application.persistentDataPath + "/";
            CachePath = Application.temporaryCachePath + "/cache/";
            PersistentPath = Application.persistentDataPath + "/";
            // These assignments override the field initialisers: three slots and the Android
            // folder on the file server.
            dlObjCount = 3;
            platform = "Android/";
            CachePath = PersistentPath;

            SceneDataManager.Instance.GameData.CachePath = CachePath;

            FileServerPath = "https://assets-cdn.example/" + platform;
        }

        /// <summary>
        /// Appends a t parameter holding the local time to the second, using &amp; when the URL
        /// already has a query. For example, "x.csv?v=2" becomes "x.csv?v=2&amp;t=" followed by 14
        /// digits. A changing query keeps caches from serving an older copy.
        /// </summary>
        public string UrlBuilder(string url)
        {
            url += (url.Contains("?") ? "&" : "?") + "t=" + DateTime.Now.ToString( "yyyyMMddHHmmss"); 
            return url;
        }

        #region DLプロセス

        private void saveState(string saveData,int _value)
        {
            PlayerPrefs.SetInt(saveData, _value);
            PlayerPrefs.Save();
        }

        private int loadState(string saveData)
        {
            return PlayerPrefs.GetInt(saveData);
        }

        public T LoadResource<T>(string filePath) where T : UnityEngine.Object
        {
            return Resources.Load(filePath, typeof(T)) as T;
        }

        public IEnumerator LoadManifest()
        {
            // loadWWWNormal calls UrlBuilder again, so the fetched manifest URL carries the t
            // parameter twice, first after ? and then after &.
            var fullPath = UrlBuilder(urlType[(int)DLURLType.Nifty_manifest]());

            var manifest = loadWWWNormal(fullPath, string.Empty, false);
            yield return StartCoroutine(manifest);

            // The last value loadWWWNormal yields is the response text, or an empty string on
            // failure. An empty manifest leaves every manifest handler uncalled.
            string file = (string)(manifest.Current);

            char[] kugiri = new char[]{
                '\n','\r',
            };

            // Splitting on both '\n' and '\r' with empty entries removed drops the gap inside each
            // CRLF and after a trailing newline; any entry beyond manifestType.Count throws in the
            // loop below.
            var checker = file.Split(kugiri, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < checker.Length; i++)
            {
                manifestType[i](checker[i]);
            }
        }

        /// <summary>
        /// Polls every frame until the request is done and yields the text as its final Current
        /// value. With isCacheSave, the raw bytes are also written under dataCachePath using
        /// fileName. The 10-second check only logs a message; it does not cancel the request.
        /// </summary>
        private IEnumerator loadWWWNormal(string path, string fileName,bool isCacheSave)
        {
            var fullPath = UrlBuilder(path + fileName);

            using (var www = new WWW(fullPath))
            {
                var startTime = Time.realtimeSinceStartup;
                #region Down
                while (!www.isDone)
                {
                    yield return 0;
                }
                #endregion

                if (Time.realtimeSinceStartup - startTime > 10)
                {
                    Debug.Log("Timeoutする : Retryを促す");
                }

                if(string.IsNullOrEmpty(www.error) && www.isDone)
                {
                    Debug.Log("ダウンロード成功 : " + path);

                    if(isCacheSave)
                    {
                        File.WriteAllBytes(dataCachePath + fileName, www.bytes);
                    }
                    yield return www.text;
                }
                else if(!www.isDone)
                {
                    Debug.LogError("WWW.isDone");
                    yield return string.Empty;
                }
                else if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("IsNullOrEmpty : " + www.error);

                    // On a network error, shows the update window and stops every coroutine on
                    // this behaviour, including the caller waiting on this one.
                    SceneDataManager.Instance.checkUpadateWin.gameObject.SetActive(true);
                    StopAllCoroutines();

                    yield return string.Empty;
                }
                else
                {
                   Debug.LogError("Error");
                   yield return string.Empty;
                }
            }
        }

#region DL前の容量確認

        /// <summary>
        /// Builds the download queue. It loads the scenario list and the update table, deletes
        /// cached files whose version or delete flag says so, and queues table entries that are
        /// missing locally. The final yielded value is a boxed bool that is true when StartDownLoad
        /// has work to do. Pass prologue as true to skip the cache check window and the flagged
        /// deletions.
        /// </summary>
        public IEnumerator StartDLProcess(bool prologue = false)
        {
            SceneDataManager.Instance.NovelData.scenarioPath.Clear();

            SceneDataManager.Instance.DownLoadingAppear();

            Debug.Log("scenarioFile : " + scenarioFile);
            ScenarioTable scenarioFileList = new ScenarioTable(scenarioFile);
            yield return StartCoroutine(scenarioFileList.Load(this));

            foreach (var nam in scenarioFileList.All)
            {
                SceneDataManager.Instance.NovelData.scenarioPath.Add(nam.ID, nam.Path);
            }

            //FileTable
            Debug.Log("updateFileTable : " + updateFileTable);
            UpdateFileTable updateFileList = new UpdateFileTable(updateFileTable);
            yield return StartCoroutine(updateFileList.Load(this));

            bool updated = false;

            fileTable.Clear();

            int deleteCount = 0;

            // lostUpdateFile is set by updateFileVersionCheck, so LoadCacheOrDownLoad for the
            // update table must have run before this point for the full version check to take
            // place.
            if (!prologue && lostUpdateFile)
            {
                yield return StartCoroutine(UpdateCacheCheckWindow.Instance.WindowOpen(true));
                yield return StartCoroutine(UpdateCacheCheckWindow.Instance.VersionCheck(updateFileList));
            }

            // 一時的にこっちの処理が遅くなるから一時的に減らして最適化
            int deleteNumAtOnce = 1000;
            deleteNumAtOnce = 500;

            int counter = 0;

            if (!prologue && !UpdateCacheCheckWindow.Instance.isActive)
            {
                if (lostUpdateFile || (updateFile_overVersion2 != null && updateFile_overVersion2.Count != 0))
                {
                    yield return StartCoroutine(UpdateCacheCheckWindow.Instance.WindowOpen(true));
                }
            }
            var updateFileTableCount = updateFileList.All.Count;
            Debug.Log("総数 : " + updateFileTableCount);

            foreach (var file in updateFileList.All)
            {
                if (!prologue && UpdateCacheCheckWindow.Instance.isActive && counter % deleteNumAtOnce == 0)
                {
                    if (!prologue && UpdateCacheCheckWindow.Instance.isActive)
                    {
                        UpdateCacheCheckWindow.Instance.UpdateProgress((float)counter / (float)updateFileTableCount, true);
                    }
                    Debug.Log("進捗率 : " + (float)counter / (float)updateFileTableCount * 100 + "%");
                    yield return null;
                }

                // When an older table was recorded, "tryUpateFile" is set to 1. This makes the
                // second pass below check every type and honour delete flags.
                if (updateFile_overVersion2 != null && updateFile_overVersion2.Count != 0)
                {
                    saveState("tryUpateFile", 1);
                    updated = true;

                    int version;
                    // A cached file is deleted only if it appears in the old table with a
                    // different version. For example, old version 3 and new version 4 deletes the
                    // file, and the second pass then queues it again because it is now missing.
                    // Files that are new to the table are left alone.
                    if (updateFile_overVersion2.TryGetValue(file.FileName, out version) && updateFile_overVersion2[file.FileName] != file.Version && File.Exists(CachePath + file.FileName))
                    {
                        Debug.Log("Version更新により削除 : " + CachePath + file.FileName);
                        File.Delete(CachePath + file.FileName);
                    }
                }

                UpdateFileData data;

                if (!fileTable.TryGetValue(file.FileName, out data))
                {
                    fileTable.Add(file.FileName, file);
                }

                counter++;
            }

            // Only now is the new table written over the stored copy, after the old copy has
            // served the comparison. Its era is saved under the "updateFileTable" key.
            if (updated)
            {
                File.Delete(dataCachePath + "updateFileTable");
                File.WriteAllBytes(dataCachePath + "updateFileTable", newUpdateFile);
                saveState("updateFileTable", newEra);
                yield return new WaitForEndOfFrame();
                updateFile_overVersion2.Clear();
                newUpdateFile = null;
                newEra = 0;
            }

            Debug.Log("削除した数 : " + deleteCount);

            List<string> notDelteFiles = new List<string>();

            var andoridDevice = false;
            andoridDevice = true;

            // Files listed by FileMoveWatcher are kept even when their delete flag is "1".
            notDelteFiles = FileMoveWatcher.AllReadFileName();
            #region Cache

            Debug.Log("Cacheを確認");

            Debug.Log("キャッシュからFileを取得");

            var getFilePaht = Application.temporaryCachePath + "/cache";
            getFilePaht = Application.persistentDataPath;

            bool isOnce = false;

            int count = 0;

            Debug.Log("tryUpdateFile :" + loadState("tryUpateFile"));

            if (!prologue && !UpdateCacheCheckWindow.Instance.isActive)
            {
                yield return StartCoroutine(UpdateCacheCheckWindow.Instance.WindowOpen(false));
            }

            foreach (var file in fileTable)
            {
                // Skipped entries still advance count, so the progress yields below do not fall
                // exactly every 500 entries.
                if (andoridDevice && loadState("tryUpateFile") == 0 && notCheckerFileType.Contains(file.Value.Type))
                {
                    count++;
                    continue;
                }

                if (!prologue && count % deleteNumAtOnce == 0)
                {
                    if (andoridDevice && !prologue && UpdateCacheCheckWindow.Instance.isActive)
                    {
                        UpdateCacheCheckWindow.Instance.UpdateProgress((float)count / fileTable.Count, false);
                    }
                    Debug.Log("進捗率 : " + (float)count / fileTable.Count * 100 + "%");
                    yield return null;
                }

                // Delete flag "1" removes the cached copy, but only when the "tryUpateFile" flag
                // is set and not on the prologue pass.
                if (!prologue && loadState("tryUpateFile") == 1 && file.Value.DeleteFlag == "1")
                {
                    if (!notDelteFiles.Contains(file.Value.FileName))
                    {
                        if (File.Exists(CachePath + file.Value.FileName))
                        {
                            File.Delete(CachePath + file.Value.FileName);
                        }
                    }
                }

                // Only missing files with delete flag "0" or empty are queued. A file flagged "1"
                // is never downloaded again.
                if (!File.Exists(CachePath + file.Value.FileName))
                {
                    if ((file.Value.DeleteFlag == "0" || file.Value.DeleteFlag == string.Empty))
                    {
                        dlInfo.Add(new DLFileInfo(file.Value.FileName, file.Value.Path, FileType.AssetBundle));
                    }                        
                }
                count++;
            }

            if (!prologue)
            {
                if (andoridDevice && UpdateCacheCheckWindow.Instance.isActive)
                {
                    Debug.Log("WindowClose 627");
                    yield return StartCoroutine(UpdateCacheCheckWindow.Instance.WindowClose());

                }
            }

            lostUpdateFile = false;

            bool useDL = dlInfo.Count != 0 ? true : false;
            isDLFinish = !useDL;

            #endregion

            DLMaxCount = dlInfo.Count;

            SceneDataManager.Instance.DownLoadingHide();

            // Callers read this value from Current to decide whether to call StartDownLoad.
            yield return useDL;
        }

        //定義ファイルを使ってDLを行う
        public void StartDownLoadMethod()
        {
            StartCoroutine(StartDownLoad());
        }

        /// <summary>
        /// Hands queued entries to the slots in order, one slot at a time. A slot is free when it
        /// is None or TimeOut; any slot in Error aborts the whole download by stopping all
        /// coroutines. Once every entry has been dispatched, it waits until all slots are idle,
        /// then clears the queue and the counters.
        /// </summary>
        public IEnumerator StartDownLoad()
        {
            int dlCount = 0;
            bool isActiveAll = true;

            isDLFinish = false;

            DownLoadFile[] dlFiles = new DownLoadFile[dlObjCount];

            for (int i = 0; i < dlObjCount; i++)
            {
                dlFiles[i] = new DownLoadFile();
            }

            while (dlCount < dlInfo.Count)
            {
                // This waits only on ActiveCount, which this method raises; the value has to come
                // back down elsewhere for the wait to end.
                while (ActiveCount >= dlObjCount)
                {
                    yield return null;
                }

                while (isActiveAll)
                {
                    for (int i = 0; i < dlObjCount; i++)
                    {
                        if (dlFiles[i].State == DLState.Error)
                        {
                            Debug.LogError("DownLoad中にエラーが起こったため中止");
                            StopAllCoroutines();
                            yield break;
                        }

                        if (dlFiles[i].State == DLState.None || dlFiles[i].State == DLState.TimeOut)
                        {
                            ActiveCount++;

                            // dlCount is the index of the next queue entry. It advances once per
                            // dispatched entry, after the scan has found a slot.
                            DLFileInfo info = dlInfo[dlCount];
                            Debug.Log(info.name);


                            StartCoroutine(dlFiles[i].StartDownLoad(dlInfo[dlCount].name, FileServerPath, dlInfo[dlCount].filePath));
                            isActiveAll = false;
                            break;
                        }
                    }
                }

                isActiveAll = true;
                dlCount++;
            }

            // Finished once every slot is None, or in TimeOut with no re-queued entry left to hand
            // out; a slot in TimeOut is handed any entry re-queued after the dispatch loop ended.
            while (!isDLFinish)
            {
                yield return 0;

                bool IsActive = true;

                for (int i = 0; i < dlObjCount; i++)
                {
                    if (dlFiles[i].State == DLState.TimeOut && dlCount < dlInfo.Count)
                    {
                        ActiveCount++;
                        StartCoroutine(dlFiles[i].StartDownLoad(dlInfo[dlCount].name, FileServerPath, dlInfo[dlCount].filePath));
                        dlCount++;
                    }

                    if (dlFiles[i].State != DLState.None && dlFiles[i].State != DLState.TimeOut)
                    {
                        IsActive = false;
                    }
                }

                if (IsActive)
                {
                    isDLFinish = true;
                }
            }

            Debug.Log("DL情報削除");
            dlInfo.Clear();
            DLMaxCount = 0;
            SucessDLCount = 0;
        }

        /// <summary>
        /// Takes the path first and the name second, while DLFileInfo takes the name first.
        /// </summary>
        public void TimeOut(string path,string name)
        {
            Debug.Log("TimeOut");
            // Re-queues the file for a later pass. If it is added after StartDownLoad has left its
            // dispatch loop, the wait loop hands it to the timed-out slot.
            dlInfo.Add(new DLFileInfo(name, path, FileType.AssetBundle));
        }
        #endregion
        #endregion

        /// <summary>
        /// Fetches the remote file for a table name and hands the response to the checker
        /// registered for the type. Manifest requests use the "_manifest.txt" suffix and all other
        /// types use ".csv"; for example, "item" with Manifest fetches Aws_Csv +
        /// "item_manifest.txt". The checker's last yielded value is passed on as this coroutine's
        /// final Current.
        /// </summary>
        public IEnumerator LoadCacheOrDownLoad(string filePath,DLFileType type)
        {
            var extension = (type == DLFileType.Manifest) ? "_manifest.txt" : ".csv";

            Debug.Log("LoadCachePath : " + Aws_Csv + filePath + extension);
            var fullPath = UrlBuilder(Aws_Csv + filePath + extension);

            var fileText = string.Empty;

            using (var www = new WWW(fullPath))
            {
                #region Down
                yield return www;
                #endregion

                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("Error : " + www.error);

                    // Records the failed request in mem before the update window is shown.
                    mem.path = filePath;
                    mem.dlType = type;

                    SceneDataManager.Instance.checkUpadateWin.gameObject.SetActive(true);
                    StopAllCoroutines();

                    yield return string.Empty;
                    yield break;
                }

                var versionChecker = versionCheckProcess[(int)type](filePath, www);
                yield return StartCoroutine(versionChecker);

                fileText = (string)versionChecker.Current;
            }

            yield return fileText;
        }

        #region Update
        /// <summary>
        /// filePath is split on '-' into name and era; for example, "table-12" gives the name
        /// "table" and era 12. A value without '-', or with a non-numeric era, makes int.Parse
        /// throw. If no local copy exists, the download is stored at once with its era and the
        /// session is marked as lost. If the stored era differs, the old table's versions are
        /// loaded and the new bytes are staged. In every case the downloaded text is returned.
        /// </summary>
        private IEnumerator updateFileVersionCheck(string filePath,WWW www)
        {
            string returnText = string.Empty;

            var name_era = filePath.Split('-');

            // loadState returns 0 for an unknown key, so era 0 never triggers the comparison when
            // a file exists without a saved era.
            if (!File.Exists(dataCachePath + name_era[0]))
            {
                Debug.Log("最新の更新ファイルをDL");
                Debug.Log("Path : " + dataCachePath + name_era[0]);
                File.WriteAllBytes(dataCachePath + name_era[0], www.bytes);
                saveState(name_era[0],int.Parse(name_era[1]));
                returnText = www.text;
                saveState("tryUpateFile", 1);

                lostUpdateFile = true;
            }
            else
            {
                if (int.Parse(name_era[1]) != loadState(name_era[0]))
                {
                    var preUpdateFile = new UpdateFileTable(name_era[0],true);
                    yield return StartCoroutine(preUpdateFile.Load(this));

                    // Names that repeat in the old table are only logged; the first version seen
                    // is the one kept.
                    foreach (var preFileTable in preUpdateFile.All)
                    {
                        int reaultVersion;
                        if (updateFile_overVersion2.TryGetValue(preFileTable.FileName, out reaultVersion))
                        {
                            Debug.LogError("FileName : " + preFileTable.FileName);
                        }
                        else
                        {
                            updateFile_overVersion2.Add(preFileTable.FileName, preFileTable.Version);
                        }
                    }

                    newUpdateFile = www.bytes;
                    newEra = int.Parse(name_era[1]);
                }

                lostUpdateFile = false;
                returnText = www.text;
            }
            yield return returnText;
        }

        /// <summary>
        /// Uses the same name-era scheme as the update table. A missing local copy or a different
        /// era stores the download and returns its text. A matching era returns the stored file
        /// instead of the downloaded text.
        /// </summary>
        private IEnumerator scenariofileVersionChecker(string filePath,WWW www)
        {
            string returnText = string.Empty;

            var name_era = filePath.Split('-');

            if (!File.Exists(dataCachePath + name_era[0]))
            {
                Debug.Log("最新のシナリオファイルをDL");
                File.WriteAllBytes(dataCachePath + name_era[0], www.bytes);
                saveState(name_era[0], int.Parse(name_era[1]));
                returnText = www.text;
            }
            else
            {
                if(int.Parse(name_era[1]) != loadState(name_era[0]))
                {
                    File.Delete(dataCachePath + name_era[0]);
                    File.WriteAllBytes(dataCachePath + name_era[0], www.bytes);
                    saveState(name_era[0], int.Parse(name_era[1]));
                    returnText = www.text;
                }
                else
                {
                    returnText = LoadCSV(name_era[0]);
                }
            }

            yield return returnText;
        }

        public string LoadCSV(string csv)
        {
            Debug.Log("Load CSV : " + dataCachePath + csv);
            return Encoding.UTF8.GetString(File.ReadAllBytes(dataCachePath + csv));
        }

        /// <summary>
        /// Downloads the table named by filePath when its manifest is new or has changed, otherwise
        /// reads the stored copy. The downloaded URL is the name plus "-" plus the manifest text
        /// plus ".csv"; for example, "item" with manifest "3" fetches Aws_Csv + "item-3.csv".
        /// Because versionCheck stores the manifest before the table is fetched, a later run with
        /// the same manifest reads the stored table, and downloads again only if that file is
        /// absent.
        /// </summary>
        private IEnumerator manifestVersionCheck(string filePath,WWW www)
        {
            string text = string.Empty;

            if (versionCheck(filePath,www))
            {
                Debug.Log("最新のテーブル情報をDL");
                var normalCoroutine = LoadWWWNormal(filePath, Aws_Csv, "-" + www.text);
                yield return StartCoroutine(normalCoroutine);
                text = (string)normalCoroutine.Current;
            }
            else if (File.Exists(dataCachePath + filePath))
            {
                Debug.Log("キャッシュから取り出す");
                Debug.Log("FilePath : " + filePath);
                text = Encoding.UTF8.GetString(File.ReadAllBytes(dataCachePath + filePath));
            }
            else
            {
                Debug.Log("最新のテーブル情報をDL");
                var normalCoroutine = LoadWWWNormal(filePath, Aws_Csv, "-" + www.text);
                yield return StartCoroutine(normalCoroutine);
                text = (string)normalCoroutine.Current;
            }
            yield return text;
        }

        /// <summary>
        /// Builds url + filePath + extension + ".csv". On success it writes the bytes under
        /// dataCachePath using only filePath, without the extension or era. On error it yields an
        /// empty string after stopping all coroutines.
        /// </summary>
        public IEnumerator LoadWWWNormal(string filePath, string url,string extension = "")
        {
            var fullPath = UrlBuilder(url + filePath + extension + ".csv");
            var fileText = string.Empty;

            using (var www = new WWW(fullPath))
            {
                #region Down
                yield return www;
                #endregion

                if(!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogError("Error : " + www.error);

                    SceneDataManager.Instance.checkUpadateWin.gameObject.SetActive(true);
                    StopAllCoroutines();
                }

                else
                {
                    fileText = www.text;
                    writeBytes(filePath, www.bytes);
                }
            }
            yield return fileText;
        }

        /// <summary>
        /// Returns true when the stored manifest is missing or differs from the download, and
        /// replaces the stored copy in both cases.
        /// </summary>
        private bool versionCheck(string fileName,WWW www)
        {
            if(!File.Exists(dataCachePath + fileName + "_manifest.txt"))
            {
                Debug.Log(fileName + "_manifest.txt がキャッシュに存在しない");
                writeBytes(fileName + "_manifest.txt", www.bytes);
                return true;
            }

            if(manifestVersionCheck(fileName,www.text))
            {
                File.Delete(dataCachePath + fileName + "_manifest.txt");
                writeBytes(fileName + "_manifest.txt", www.bytes);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The comparison is exact, so any change in whitespace or line endings also counts as a
        /// new version.
        /// </summary>
        private bool manifestVersionCheck(string fileName,string wwwText)
        {
            var readNameText = Encoding.UTF8.GetString(File.ReadAllBytes(dataCachePath + fileName + "_manifest.txt"));
            Debug.Log("preText : " + readNameText);
            return readNameText != wwwText;
        }

        #endregion
        /// <summary>
        /// Does nothing when the file is already cached. The indexer throws when the name is absent
        /// from fileTable, so StartDLProcess must have filled the table first. A failed request
        /// writes nothing and reports nothing.
        /// </summary>
        public IEnumerator WWWResourceLoad(string fileName)
        {
            if (File.Exists(CachePath + fileName))
            {
                yield break;
            }

            var fullPath = UrlBuilder(FileServerPath + fileTable[fileName].Path);

            using (var www = new WWW(fullPath))
            {
                #region Down
                yield return www;
                while (!www.isDone)
                {
                    yield return 0;
                }
                #endregion

				if(string.IsNullOrEmpty(www.error) && www.isDone)
				{
                    Debug.Log("成功 : " + fileName);
					File.WriteAllBytes(CachePath + fileName, www.bytes);
				}
            }
        }

        /// <summary>
        /// Downloads the bundle, loads the sprite named fileName plus the extension, stores the
        /// bytes unless a cached copy already exists, and registers the file with FileMoveWatcher.
        /// Unloading with false frees the bundle but keeps the sprite that was loaded from it. The
        /// final value is the sprite, or null on failure.
        /// </summary>
        public IEnumerator WWWSpriteDL(string fileName, FileMoveWatcher.FileType type,string extensions = ".png")
        {
            Sprite sp = null;

            var fullPath = UrlBuilder(FileServerPath + fileTable[fileName].Path);

            using (var www = new WWW(fullPath))
            {
                #region Down
                yield return www;
                #endregion

                if (string.IsNullOrEmpty(www.error) && www.isDone)
                {
                    Debug.Log("成功 : " + fileName);
                    var assetBundle = www.assetBundle;
                    if (assetBundle)
                    {
                        sp = assetBundle.LoadAsset<Sprite>(fileName + extensions);
                        CacheSave(fileName, www.bytes);
                        FileMoveWatcher.Add(type, fileName);
                        assetBundle.Unload(false);
                    }
                }
            }

            yield return sp;
        }

        #region テスト用データ取得メソッド
        /// <summary>
        /// Always overwrites, unlike WriteBytes and CacheSave, which keep an existing file.
        /// </summary>
        private void writeBytes(string filePath , byte[] text)
        {
            Debug.Log("FilePath : " + filePath);

            File.WriteAllBytes(dataCachePath +filePath, text);
        }
        #endregion

        /// <summary>
        /// Writes only when no file of that name is cached, so an existing copy is never replaced.
        /// </summary>
        public static void WriteBytes(string fileName,byte[] file)
        {
            if(!File.Exists(CachePath + fileName))
            {
                File.WriteAllBytes(CachePath + fileName, file);
            }
        }

        public static void CreateCache()
        {
        }
        #region CachePath

        public bool FileTableCheck(string name)
        {
            UpdateFileData data;
            return fileTable.TryGetValue(name, out data);
        }

        public static bool CacheFileCheck(string name)
        {
            return File.Exists(CachePath + name);
        }

        public static void CacheSave(string name,byte[] bytes)
        {
            if(!CacheFileCheck(name))
            {
                File.WriteAllBytes(CachePath + name, bytes);
            }
        }

        /// <summary>
        /// Reads a cached bundle, keeps the sprite named fileName plus the extension, and unloads
        /// the bundle without destroying that sprite. Returns null when the bundle cannot be
        /// loaded.
        /// </summary>
        public static Sprite LoadCache(string fileName, string extension = ".png")
        {
            var assetBundle = AssetBundle.LoadFromFile(Path.Combine(CachePath, fileName));
            if (assetBundle)
            {
                var sprite = assetBundle.LoadAsset<Sprite>(fileName + extension);
                assetBundle.Unload(false);
                return sprite;
            }
            else
            {
                return null;
            }
        }
        #endregion

        /// <summary>
        /// StartDownLoad treats None and TimeOut as free slots and Error as a reason to abort
        /// everything.
        /// </summary>
        public enum DLState
        {
            None,       //起動してない
            Active,     //Loading
            Sucess,     //完了
            TimeOut,    //失敗
            Error,      //完全なる失敗
        }

        /// <summary>
        /// Values index versionCheckProcess. Length marks the count and has no checker.
        /// </summary>
        public enum DLFileType
        {
            API = 0,
            Manifest,
            UpdateFile,
            ScenarioFile,
            Length
        }

        /// <summary>
        /// Values index urlType in the order Awake registers the builders.
        /// </summary>
        public enum DLURLType
        {
            Nifty_manifest = 0,
            Aws_,
            Aws_csv,
        }

        public enum FileType
        {
            AssetBundle,
        }

        /// <summary>
        /// False until StartDLProcess has loaded the update table.
        /// </summary>
        public static bool FiletableExsits()
        {
            return fileTable.Count == 0 ? false : true;
        }

        /// <summary>
        /// Returns the server-relative path of a file listed in the update table, or an empty
        /// string with an error log when the name is unknown.
        /// </summary>
        public static string FileTablePath(string fileName)
        {
            Debug.Log("FileTable Count : " + fileTable.Count);

            UpdateFileData path;
            if(fileTable.TryGetValue(fileName, out path))
            {
                return fileTable[fileName].Path;
            }
            else
            {
                Debug.LogError("FileTablePathに" + fileName + "存在しない");
                return string.Empty;
            }
        }

        public static bool FileTableContaints(string fileName)
        {
            UpdateFileData path;
            return fileTable.TryGetValue(fileName, out path);
        }

        /// <summary>
        /// Deletes the cached copy of every table file whose Type is in the list. The keys are file
        /// names relative to CachePath.
        /// </summary>
        public static void FileDelete(List<string> str)
        {
            foreach (var file in fileTable)
            {
                if (str.Contains(file.Value.Type))
                {
                    if (File.Exists(CachePath + file.Key))
                    {
                        Debug.Log("削除するファイル : " + file.Key);
                        File.Delete(CachePath + file.Key);
                    }
                }
            }
        }

        /// <summary>
        /// One queued download: name is the cache file name and filePath is the server path that
        /// StartDownLoad passes along with FileServerPath.
        /// </summary>
        struct DLFileInfo
        {
            public string name;
            public string filePath;
            public FileType type;

            public DLFileInfo(string name,string filePath,FileType type)
            {
                this.name = name;
                this.filePath = filePath;
                this.type = type;
            }
        }

        private struct memet
        {
            public string path;
            public DLFileType dlType;
        }
    }
}
