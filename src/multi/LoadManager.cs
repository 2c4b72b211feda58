/*
 * Fetches a manifest for the current app version over HTTP and keeps the first tab-separated
 * column of each line in filePath_send. The loaders that download the layout, delete-list and
 * scenario text files then read that list, so GetManifest has to finish before loadCSV,
 * loadDeleteFileInfo or ReadScenarioTxt runs. On non-release builds the list is replaced by five
 * fixed slots filled from MyDebugAPI's static names, and the game API URL is chosen by bundle
 * identifier. Static helpers keep an asset bundle cache in two folders: CachePath holds bundle
 * bytes, and CacheVerPath holds one marker file per name and version.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

using LitJson;

using UnityEngine;
using UnityEngine.UI;

using UniRx;
using System.Linq;
using System;

namespace multi
{
    public class LoadManager : torretroLib.SingletonMonoBehaviour<LoadManager>
    {
        /// <summary>
        /// Set only by CreateDirectry, which has to run before any of the static cache helpers
        /// below build paths from these fields.
        /// </summary>
        public static string CachePath;
        public static string CacheVerPath;
        public static LoadManager action;


        /// <summary>
        /// Index 0 is read as the API base URL on release builds. Index 1 is the file server base,
        /// and indices 2, 3 and 4 are the scenario list, layout and delete-list names. The loaders
        /// append ".txt" to these names.
        /// </summary>
        List<string> filePath_send = new List<string>();
        /// <summary>
        /// Counts timeout retries of GetManifestObserver and is shared across calls.
        /// </summary>
        int count = 0;

        void Awake()
        {
            if (this != Instance)
            {
                Destroy(this);
                return;
            }
        }

        /// <summary>
        /// Adds a t=timestamp parameter so the URL differs from one second to the next. It joins
        /// with "?" when the URL has no query, so "x/m.txt" becomes "x/m.txt?t=yyyyMMddHHmmss", and
        /// with "&amp;" when it already has one.
        /// </summary>
        string urlBuilder(string url)
        {
            return url += (url.Contains("?") ? "&" : "?") + "t=" + System.DateTime.Now.ToString("yyyyMMddHHmmss");
        }

        /// <summary>
        /// Reactive variant of the manifest fetch. It takes the first response and allows 5
        /// seconds; a timeout triggers retry. CatchIgnore logs HTTP errors and ends the stream, so
        /// setFilePath runs only on success.
        /// </summary>
        public void GetManifestObserver()
        {
            filePath_send.Clear();
            // サーバーからマニフェストを参照し取ってくる
            var url = "https://product.example/assets/Manifest/Manifest_" + VersionCheck.GetAppVersion() + ".txt";
            url = urlBuilder(url);


            ScheduledNotifier<float> notifier = new ScheduledNotifier<float>();
            notifier.Subscribe(x => Debug.Log("進捗率 : " + x));

            ObservableWWW
                .Get(url, null, progress: notifier)
                .First() // 要素がひとつになるまで待つ
                .Timeout(TimeSpan.FromSeconds(5)) // 5秒間通信が帰ってこない場合は...
                .CatchIgnore((TimeoutException error) =>
                {
                    // とりあえずログに吐いて
                    Debug.Log("Timeout");
                    retry();
                })
                .CatchIgnore((WWWErrorException ex) =>
                {
                    if (ex.HasResponse)
                    {
                        Debug.Log(ex.StatusCode);
                    }

                    foreach (var item in ex.ResponseHeaders)
                    {
                        Debug.Log(item.Key + " : " + item.Value);
                    }
                })
                .Subscribe(result =>
                {
                    setFilePath(result);
                });

        }

        /// <summary>
        /// Each timeout with count 0 to 3 issues a new request and increments the counter, which
        /// gives four retries. The fifth timeout sees 4, resets the counter to 0 and stops.
        /// </summary>
        private void retry()
        {
            if (count <= 3)
            {
                count += 1;
                GetManifestObserver();
            }
            else if (count >= 4)
            {
                count = 0;
            }
        }

        void setFilePath(string str)
        {

            Debug.Log("str : " + str);
            var stringArray = str.Split(new[] { '\r', '\n' });

            var filePaths = stringArray.Where(node => !node.StartsWith("\t") || node.ToString() != string.Empty);
        }

        /// <summary>
        /// The last value the caller receives is true on success. It is false only on release
        /// builds where the manifest yielded no entries.
        /// </summary>
        public IEnumerator GetManifest()
        {
            Debug.Log("SendClear前");
            filePath_send.Clear();
            Debug.Log("VersionCheck前");
            Debug.Log("VersionCheck : " + VersionCheck.GetAppVersion());
            // サーバーからマニフェストを参照し取ってくる
            var url = "https://product.example/assets/Manifest/Manifest_" + VersionCheck.GetAppVersion() + ".txt";
            url = urlBuilder(url);

            using (var www = new WWW(url))
            {
                // Each wait yields one frame, and progress is logged once per frame until the
                // download completes. On error filePath_send stays empty.
                yield return 0;

                while (!www.isDone)
                {
                    Debug.Log("進捗率 : " + Mathf.CeilToInt(www.progress * 100));
                    yield return 0;
                }
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log(www.error);
                }
                else
                {
                    // Splitting on '\r' and '\n' separately leaves an empty entry inside every
                    // CRLF pair, so empty entries are skipped along with lines that start with a
                    // tab. Only the text before the first tab is kept, so "dir/file\t123" adds
                    // "dir/file".
                    var kugiri = new char[2] { '\r', '\n' };
                    var filePathInfo = www.text.Split(kugiri);

                    for (int i = 0; i < filePathInfo.Length; i++)
                    {
                        if (filePathInfo[i].StartsWith("\t") || filePathInfo[i] == string.Empty)
                        {
                            continue;
                        }
                        string[] filePath = filePathInfo[i].Split('\t');
                        Debug.Log("filePath : " + filePath[0]);
                        filePath_send.Add(filePath[0]);
                    }
                }
            }

            // Non-release identifiers take the debug path. Its list and API URL do not depend on
            // the manifest entry at index 0.
            if (Application.bundleIdentifier != "com.colyinc.standMyHeroes")
            {

                //debug時に、mobuluから変更する場合ここをかえる
                while (string.IsNullOrEmpty(MyDebugAPI.fileInfoName))
                {
                    yield return null;
                }

                if (MyDebugAPI.fileInfoName != "failed" && !string.IsNullOrEmpty(MyDebugAPI.fileInfoName))
                {
                    // When the debug lookup succeeded, the manifest list is discarded. A
                    // five-element array of nulls gives slots 0 to 4 so that indices 1 to 4 can be
                    // assigned, while slot 0 stays null. When fileInfoName is "failed", the
                    // manifest list is kept as is.
                    filePath_send.Clear();
                    string[] filePath = new string[5];
                    filePath_send.AddRange(filePath);
                    filePath_send[1] = "https://files.example";
                    filePath_send[2] = MyDebugAPI.scenarioFileName;
                    filePath_send[3] = MyDebugAPI.fileInfoName;
                    filePath_send[4] = "stamyDataFile/deleteFile20161206";



                    Debug.Log("filePath : " + MyDebugAPI.fileInfoName);
                }

                // The two debug identifiers point at different API hosts, and the manifest is not
                // consulted.
                if (Application.bundleIdentifier == "com.colyinc.standMyHeroesDebug")
                {
                    SceneDataManager.Instance.GameData.APIURL = "https://dev.example/index.php/game/";
                }
                else
                {
                    SceneDataManager.Instance.GameData.APIURL = "https://test.example/index.php/game/";
                }
            }
            else
            {
                // On release builds the first manifest entry is the game API base URL; an empty
                // list means the manifest fetch failed, so the coroutine ends with false.
                if (filePath_send.Count == 0)
                {
                    yield return false;
                    yield break;
                }
                SceneDataManager.Instance.GameData.APIURL = filePath_send[0];
            }
            Debug.Log("APIURL : <color=\"red\">" + SceneDataManager.Instance.GameData.APIURL + "</color>");

            yield return true;
        }

        //レイアウトのcsvを読み込む
        public static string layout;
        public static string fileUrl;

        /// <summary>
        /// Builds the URL as server base plus layout name, for example "base" and "ui/layout" give
        /// "base/ui/layout.txt". It needs filePath_send to have at least four entries.
        /// </summary>
        public IEnumerator loadCSV()
        {
            Debug.Log("file : " + filePath_send[1] + "/" + filePath_send[3] + ".txt");
            string url = filePath_send[1] + "/" + filePath_send[3] + ".txt";
            url = urlBuilder(url);

            using (var www = new WWW(url))
            {
                yield return 0;

                while (!www.isDone)
                {
                    Debug.Log("進捗率 : " + Mathf.CeilToInt(www.progress * 100));
                    yield return null;
                }
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("csv読み込みエラー : " + www.error);
                }
                else
                {
                    fileUrl = filePath_send[3];
                    layout = www.text;
                }
            }
        }

        /// <summary>
        /// loadDeleteFileInfo sets deletelayout to the literal text "Null" on error, so callers can
        /// tell a failed download from one that never ran, where the field stays null.
        /// </summary>
        public static string deletelayout;
        public static string deleteFileUlr;

        /// <summary>
        /// Downloads the delete-list text named by index 4. On success it also records that name in
        /// deleteFileUlr.
        /// </summary>
        public IEnumerator loadDeleteFileInfo()
        {
            string url = filePath_send[1] + "/" + filePath_send[4] + ".txt";
            Debug.Log("DeleteFileInif : " + url);

            url = urlBuilder(url);

            using (var www = new WWW(url))
            {
                yield return 0;

                while (!www.isDone)
                {
                    Debug.Log("進捗率 : " + Mathf.CeilToInt(www.progress * 100));
                    yield return null;
                }
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("csv読み込みエラー : " + www.error);
                    deletelayout = "Null";
                }
                else
                {
                    Debug.Log("読み込み成功");
                    deleteFileUlr = filePath_send[4];
                    deletelayout = www.text;
                }
            }
        }

        /// <summary>
        /// Clears scenarioPath before refilling it so that repeated calls do not add the same IDs
        /// twice.
        /// </summary>
        public IEnumerator ReadScenarioTxt()
        {
            SceneDataManager.Instance.NovelData.scenarioPath.Clear();

            Debug.Log("scenarioPath : " + filePath_send[1] + "/" + filePath_send[2] + ".txt");
            string url = filePath_send[1] + "/" + filePath_send[2] + ".txt";
            url = urlBuilder(url);

            using (var www = new WWW(url))
            {
                yield return 0;

                while (!www.isDone)
                {
                    Debug.Log("進捗率 : " + Mathf.CeilToInt(www.progress * 100));
                    yield return null;
                }
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("txt読み込みエラー : " + www.error);
                    yield return false;
                }
                else
                {
                    var kugiri = new char[2] { '\r', '\n' };
                    var layoutInfo = www.text.Split(kugiri);

                    for (int i = 0; i < layoutInfo.Length; i++)
                    {
                        if (layoutInfo[i].StartsWith("\t") || layoutInfo[i] == string.Empty)
                        {
                            continue;
                        }

                        // The first column must look like "ID.path". For example,
                        // "12.story/ep1\tx" adds key 12 with value "story/ep1". Text after a
                        // second dot is dropped, and a non-numeric ID makes int.Parse throw.
                        string[] eachInfo = layoutInfo[i].Split('\t');
                        string[] scenarioInfo = eachInfo[0].Split('.');

                        Debug.Log("ID : " + int.Parse(scenarioInfo[0]) + ",Path : " + scenarioInfo[1]);
                        //Key(ID)　値(Path)
                        SceneDataManager.Instance.NovelData.scenarioPath.Add(int.Parse(scenarioInfo[0]), scenarioInfo[1]);
                    }
                }
            }
            yield return true;
        }
        #region  AssetBundleキャッシュディレクトリ作成

        /// <summary>
        /// When the PlayerPrefs value is "Persisten", both paths point to the same persistent
        /// folder, so bundles and version markers sit side by side. Otherwise two subfolders of the
        /// temporary cache are created if missing. The chosen bundle path is also copied into
        /// GameData.
        /// </summary>
        public static void CreateDirectry()
        {
            if (PlayerPrefs.GetString("Android_cachePath") == "Persisten")
            {
                CachePath = Application.persistentDataPath + "/";
                CacheVerPath = Application.persistentDataPath + "/";
            }
            else
            {
                CachePath = Application.temporaryCachePath + "/cache/";
                CacheVerPath = Application.temporaryCachePath + "/cachever/";

                if (!Directory.Exists(Application.temporaryCachePath + "/cache"))
                {
                    Directory.CreateDirectory(CachePath);
                }

                if (!Directory.Exists(Application.temporaryCachePath + "/cachever"))
                {
                    Directory.CreateDirectory(CacheVerPath);
                }
            }
            SceneDataManager.Instance.GameData.CachePath = CachePath;
        }

        #endregion

        /// <summary>
        /// キャッシュがあるかをチェックする
        /// </summary>
        public static bool ExistsInCacheFolder(string path)
        {
            // A missing folder counts as no cache.
            if (!Directory.Exists(path))
            {
                return false;
            }
            else
            {
                // The search counts files in all subfolders, and the folder counts as cached only
                // when there are more than 28 of them.
                var dirInfo = Directory.GetFiles(path, "*", System.IO.SearchOption.AllDirectories);
                Debug.Log("files : " + dirInfo.Length);
                return dirInfo.Length > 28 ? true : false;
            }
        }
        /// <summary>
        /// 保存先にアセットバンドルを保存する。
        /// </summary>
        /// <param name="filepath_version">ファイル名.バージョン</param>
        public static void CacheCheck(string filepath_version)
        {
            // Needs at least three dot-separated parts, or the indexing throws. For "a.b.c" it
            // checks CachePath + "a", and if that file is missing it queues the key "b-a-c".
            var tmp = filepath_version.Split('.');
            if (!File.Exists(CachePath + tmp[0]))
            {
                SceneDataManager.Instance.GameData.KeyNames.Add(tmp[1] + "-" + tmp[0] + "-" + tmp[2]);
            }
        }

        /// <summary>
        /// 指定したバージョンよりひとつ前のファイルを削除する。
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="curVersion"></param>
        public static void CacheCheckVersion(string filePath, int curVersion)
        {
            //旧ファイルをどうするか
            int veresion = curVersion - 1;
            // For curVersion 5, the loop checks markers .4, .3, .2 and .1. For curVersion 2 it
            // checks only .1. The bundle file is deleted only when an older marker was found, so a
            // bundle without markers is kept.
            if (veresion >= 2)
            {
                for (int i = veresion; i > 0; i--)
                {
                    if (File.Exists(CacheVerPath + filePath + "." + i))
                    {
                        File.Delete(CacheVerPath + filePath + "." + i);
                        if (File.Exists(CachePath + filePath))
                        {
                            File.Delete(CachePath + filePath);
                        }
                    }
                }
            }
            else
            {
                if (File.Exists(CacheVerPath + filePath + "." + veresion))
                {
                    File.Delete(CacheVerPath + filePath + "." + veresion);
                    if (File.Exists(CachePath + filePath))
                    {
                        File.Delete(CachePath + filePath);
                    }
                }
            }
        }

        public static void DeleteCacheFile(string fileName)
        {
            if (File.Exists(CachePath + fileName))
            {
                File.Delete(CachePath + fileName);
            }
        }

        /// <summary>
        /// Returns whether a marker existed, which lets callers tell a removal from a no-op.
        /// </summary>
        public static bool DeleteCacheVersionFile(string fileName)
        {
            if (File.Exists(CacheVerPath + fileName))
            {
                File.Delete(CacheVerPath + fileName);
                return true;
            }
            return false;
        }

        /// <summary>
        /// URLManagr追加
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="asset"></param>
        /// <param name="fileVer"></param>
        public static void CacheSave(string fileName, byte[] asset, string fileVer)
        {
            // The marker, whose content is its own "name.version" name, is written only once per
            // version. The bundle bytes are overwritten on every call.
            if (!File.Exists(CacheVerPath + fileName + "." + fileVer))
            {
                File.WriteAllText(CacheVerPath + fileName + "." + fileVer, fileName + "." + fileVer);
            }
            File.WriteAllBytes(CachePath + fileName, asset);
        }
    }
}
