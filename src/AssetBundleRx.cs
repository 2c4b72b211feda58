/*
 * Loads Unity AssetBundles through UniRx's ObservableWWW and hands the bundle, or one typed asset
 * taken from it, to caller-supplied callbacks. Every loader follows the same path: build a URL,
 * fetch it, map the response to its assetBundle, then either report failure (null bundle or stream
 * error) or load the asset named fileName plus an extension, pass it on and unload the bundle. The
 * sprite loader alone can fall back to a remote URL and can keep its bundle loaded. The two array
 * loaders chain single loads one after another, so results keep the input order.
 */
using UnityEngine;
using UniRx;
using System;
using multi;
using torretroLib;
using System.IO;

//assetBundleを利用したファイルの読み込み
public static class AssetBundleRx
{
    #region format

    // 拡張子
    const string AUDIO_FORMAT = "{0}.mp3";

    const string JSON_FORMAT = "{0}.json";

    const string JPG_FORMAT = "{0}.jpg";

    const string PNG_FORMAT = "{0}.png";

    const string CSV_FORMAT = "{0}.csv";

    const string TXT_FORMAT = "{0}.txt";

    const string PREFAB_FORMAT = "{0}.prefab";

    const string SCRIPTABLE_FORMAT = "{0}.asset";
    #endregion

    /// <summary>
    /// assetBundleをそのまま返す
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <param name="failure"></param>
    public static void LoadBundleCommon(string fileName, Action<AssetBundle> callback, Action failure = null)
    {
        // The bundle is passed on still loaded and is never unloaded here, so the caller owns it
        // and must call Unload itself.
        string path = "file://" + SceneDataManager.Instance.GameData.CachePath + fileName;
        ObservableWWW.GetWWW(path).
            Select(www => www.assetBundle).
            Subscribe(bundle => {
                // A fetch can succeed and still yield no bundle, for example when the file is not
                // an AssetBundle; this is treated the same as a network error.
                if (bundle == null)
                {
                    // failure is optional, so it is null-checked; the error is logged whether or
                    // not a handler was given.
                    if (failure != null)
                        failure();
                    Debug.LogError("Fail to Load : " + fileName);
                    return;
                }
                if (callback != null)
                    callback(bundle);
            }, _ => {
                if (failure != null)
                    failure();
                Debug.LogError("Fail to Load : " + fileName);
            });
    }

    /// <summary>
    /// SpriteAssetを返す
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <param name="failure"></param>
    public static void LoadBundleSprite(string fileName, Action<Sprite> callback, Action failure = null, bool isUnload = true)
    {
		// The existence check uses DLManager.CachePath, while a hit loads from the GameData cache
		// path; a miss downloads from the file server URL built by DLManager.
		string path = string.Empty;
		//ファイルが存在しているかチェック
		if(File.Exists(DLManager.CachePath+fileName))
		{
			path = "file://" + SceneDataManager.Instance.GameData.CachePath + fileName;
		}
		else
		{
			path = DLManager.Instance.UrlBuilder(DLManager.FileServerPath + DLManager.FileTablePath(fileName));
		}
        Sprite resource = null;
        string format = PNG_FORMAT;
        ObservableWWW.GetWWW(path).
            Select(www => www.assetBundle).
            Subscribe(bundle => {
                if (bundle == null)
                {
                    if (failure != null)
                        failure();
                    Debug.LogError("Fail to Load : " + fileName);
                    return;
                }
                // The asset name is fileName plus the extension, so "title" looks up "title.png"
                // first.
                resource = bundle.LoadAsset<Sprite>(string.Format(format, fileName));
                if(resource == null)
                {
                    // If no PNG sprite is found, "title.jpg" is tried; when both are missing,
                    // callback still runs with null.
                    resource = bundle.LoadAsset<Sprite>(string.Format(JPG_FORMAT, fileName));
                }


                if (callback != null)
                    callback(resource);
                // Unload(false) frees the bundle but keeps the loaded sprite alive; pass isUnload
                // false to keep the bundle loaded for later LoadAsset calls.
                if (isUnload)
                    bundle.Unload(false);

                //ファイルの名前に応じたリストに登録
                if(fileName.Contains("_icons"))
                {
                    FileMoveWatcher.Add(FileMoveWatcher.FileType.CardIcons,fileName);
                }
            }, _ => {
                if (failure != null)
                    failure();
                Debug.LogError("Fail to Load : " + fileName);
            });
    }

    /// <summary>
    /// Spriteをバンドルごと返す
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <param name="failure"></param>
    public static void LoadBundleSprites(string[] fileName, Action<Sprite[]> callback, Action failure = null)
    {
        // loadFileNum is both the index of the file being loaded and the count finished, and each
        // result is stored in that slot of the array.
        int loadFileNum = 0;
        Sprite[] sprites = new Sprite[fileName.Length];
        Action<string> loadProcess = null;

        // Each load starts only from the previous load's callback, so loads run one at a time in
        // array order rather than in parallel.
        loadProcess = (filename) =>
        {
            LoadBundleSprite(filename, sprite => {
                sprites[loadFileNum] = sprite;
                loadFileNum++;
                if (loadFileNum != fileName.Length)
                    loadProcess(fileName[loadFileNum]);
                else
                    callback(sprites);
            }, () => {
                // A failed file leaves its slot null and the chain moves on; for {"a","b","c"}
                // with "b" failing, callback gets {spriteA, null, spriteC}.
                loadFileNum++;
                if (loadFileNum != fileName.Length)
                    loadProcess(fileName[loadFileNum]);
                else
                    callback(sprites);
            });
        };

        // Starts the chain at index 0; fileName must hold at least one name, since it is read
        // before any length check.
        loadProcess(fileName[loadFileNum]);
    }

    /// <summary>
    /// AudioClipを返す
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <param name="failure"></param>
    public static void LoadBundleAudio(string fileName, Action<AudioClip> callback, Action failure = null)
    {
        string path = "file://" + SceneDataManager.Instance.GameData.CachePath + fileName;
        AudioClip resource = null;
        string format = AUDIO_FORMAT;
        ObservableWWW.GetWWW(path).
            Select(www => www.assetBundle).
            Subscribe(bundle => {
                if (bundle == null)
                {
                    if (failure != null)
                        failure();
                    Debug.LogError("Fail to Load : " + fileName);
                    return;
                }
                // A missing asset or one of another type gives null, which is still passed to
                // callback.
                resource = bundle.LoadAsset<AudioClip>(string.Format(format, fileName));
                if (callback != null)
                    callback(resource);
                // Unload(false) keeps the returned clip usable after the bundle's own data is
                // released.
                bundle.Unload(false);
            }, _ => {
                if (failure != null)
                    failure();
                Debug.LogError("Fail to Load : " + fileName);
            });
    }

    /// <summary>
    /// Textのデータ
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <param name="type"></param>
    /// <param name="failure"></param>
    public static void LoadBundleText(string fileName, Action<string> callback, BundleType type, Action failure = null)
    {
        string path = "file://" + SceneDataManager.Instance.GameData.CachePath + fileName;
        TextAsset resource = null;
        // The extension comes from the bundle type: JSON gives "name.json", CSV "name.csv", TXT
        // "name.txt".
        string format = getFormat(type);
        ObservableWWW.GetWWW(path).
            Select(www => www.assetBundle).
            Subscribe(bundle => {
                if (bundle == null)
                {
                    if (failure != null)
                        failure();
                    Debug.LogError("Fail to Load : " + fileName);
                    return;
                }
                // getFormat returns null for any type other than JSON, CSV or TXT; that case and a
                // missing asset both unload the bundle and report failure.
                resource = format == null ? null : bundle.LoadAsset<TextAsset>(string.Format(format, fileName));
                if (resource == null)
                {
                    // The bundle is unloaded on this early return as well, so a missing text asset
                    // does not leave it loaded.
                    bundle.Unload(false);
                    if (failure != null)
                        failure();
                    Debug.LogError("Fail to Load : " + fileName);
                    return;
                }
                if (callback != null)
                    callback(resource.ToString());
                bundle.Unload(false);
            }, _ => {
                if (failure != null)
                    failure();
                Debug.LogError("Fail to Load : " + fileName);
            });
    }

    /// <summary>
    /// Prefabを返す
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <param name="failure"></param>
    public static void LoadBundlePrefab(string fileName, Action<GameObject> callback, Action failure = null)
    {
        string path = "file://" + SceneDataManager.Instance.GameData.CachePath + fileName;
        GameObject resource = null;
        string format = PREFAB_FORMAT;
        ObservableWWW.GetWWW(path).
            Select(www => www.assetBundle).
            Subscribe(bundle => {
                if (bundle == null)
                {
                    if (failure != null)
                        failure();
                    Debug.LogError("Fail to Load : " + fileName);
                    return;
                }
                // The prefab is passed as the asset from the bundle, not an instance; the caller
                // must instantiate it, and it can be null.
                resource = bundle.LoadAsset<GameObject>(string.Format(format, fileName));
                if (callback != null)
                    callback(resource);
				bundle.Unload(false);
            }, _ => {
                if (failure != null)
                    failure();
                Debug.LogError("Fail to Load : " + fileName);
            });
    }

    /// <summary>
    /// 複数Prefabを返す
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <param name="failure"></param>
    public static void LoadBundlePrefabs(string[] fileName, Action<GameObject[]> callback, Action failure = null)
    {
        // Same sequential chain as LoadBundleSprites: one prefab at a time, a failed file leaves a
        // null slot, and callback fires after the last file.
        int loadFileNum = 0;
        GameObject[] objs = new GameObject[fileName.Length];
        Action<string> loadProcess = null;

        loadProcess = (filename) =>
        {
            LoadBundlePrefab(filename, obj => {
                objs[loadFileNum] = obj;
                loadFileNum++;
                if (loadFileNum != fileName.Length)
                    loadProcess(fileName[loadFileNum]);
                else
                    callback(objs);
            }, () => {
                loadFileNum++;
                if (loadFileNum != fileName.Length)
                    loadProcess(fileName[loadFileNum]);
                else
                    callback(objs);
            });
        };

        // fileName must not be empty, since index 0 is read directly.
        loadProcess(fileName[loadFileNum]);
    }

    /// <summary>
    /// Scriptableオブジェクト
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="callback"></param>
    /// <param name="failure"></param>
    /// <typeparam name="T"></typeparam>
    public static void LoadBundleScriptable<T>(string fileName, Action<T> callback, Action failure = null) where T : UnityEngine.Object
    {
        string path = "file://" + SceneDataManager.Instance.GameData.CachePath + fileName;
        T resource = null;
        string format = SCRIPTABLE_FORMAT;
        ObservableWWW.GetWWW(path).
            Select(www => www.assetBundle).
            Subscribe(bundle => {
                if (bundle == null)
                {
                    if (failure != null)
                        failure();
                    Debug.LogError("Fail to Load : " + fileName);
                    return;
                }
                // Loads "name.asset" as T; if the asset is not a T, the result is null and is
                // still passed on.
                resource = bundle.LoadAsset<T>(string.Format(format, fileName));
                if (callback != null)
                    callback(resource);
                bundle.Unload(false);
            }, _ => {
                if (failure != null)
                    failure();
                Debug.LogError("Fail to Load : " + fileName);
            });
    }

    /// <summary>
    /// Maps a text bundle type to its extension pattern; any other type returns null, which
    /// LoadBundleText treats as failure.
    /// </summary>
    static string getFormat(BundleType type)
    {
        switch (type)
        {
            case BundleType.JSON:
                return JSON_FORMAT;
            case BundleType.CSV:
                return CSV_FORMAT;
            case BundleType.TXT:
                return TXT_FORMAT;
            default:
                return null;
        }
    }
}
