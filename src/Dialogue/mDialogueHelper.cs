/*
 * Shared dialogue settings and loaders: constant type names, animation names, resource paths and
 * log messages, plus two static switches, isDebug and isLocalResource, that decide whether assets
 * come from Resources or from cached and downloaded asset bundles. The loader coroutines hand back
 * their result as a yielded value rather than a return value, and the WWW request itself is
 * yielded first, so a caller has to pick the loaded asset out of the yielded sequence. Bundles are
 * unloaded with false after the asset is yielded, which keeps the loaded asset usable. The
 * switches are read when a loader runs, so they have to be set before it starts.
 */
using System.Collections;
using System.IO;
using torretroLib;
using multi;
using UnityEngine;

namespace Dialogue
{
	/// <summary>
	/// All shown members are static or constant, so nothing here depends on an instance of this
	/// component.
	/// </summary>
	public class mDialogueHelper : MonoBehaviour {

		#region 定数

		/// <summary>ダイアログのフェードインにかかる時間(秒)</summary>
		public const float TIME_DIALOGUE_FADEIN = 0.5f;

		/// <summary>dialogueaudiolistのファイル名</summary>
		public const string AUDIOLIST_FILENAME = "dialogueaudiolist";
		/// <summary>dialoguecharaposlistのファイル名</summary>
		public const string CHARAPOSLIST_FILENAME = "charaposlist";

		/// <summary>デフォルトの名前（名）</summary>
		public const string DEFAULT_FIRSTNAME = "玲（名前）";
		/// <summary>デフォルトの名前（苗字）</summary>
		public const string DEFAULT_LASTNAME = "泉（苗字）";

		/// <summary>ダイアログのタイプ　背景</summary>
		public const string DIALOGUE_TYPE_BG = "背景";
		/// <summary>ダイアログのタイプ　キャラクター</summary>
		public const string DIALOGUE_TYPE_CHARACTER = "キャラクター";
		/// <summary>ダイアログのタイプ　カットイン</summary>
		public const string DIALOGUE_TYPE_CUTIN = "カットイン";
		/// <summary>ダイアログのタイプ　吹き出し</summary>
		public const string DIALOGUE_TYPE_BALLON = "吹き出し";
		/// <summary>ダイアログのタイプ　ダイアログのどこか右上・左下に表示するようなもの</summary>
		public const string DIALOGUE_TYPE_INFO = "情報";
		/// <summary>ダイアログのタイプ　ポエム</summary>
		public const string DIALOGUE_TYPE_POEM = "ポエム";
		/// <summary>ダイアログのタイプ　BGM</summary>
		public const string DIALOGUE_TYPE_BGM = "BGM";
		/// <summary>ダイアログのタイプ　SE</summary>
		public const string DIALOGUE_TYPE_SE = "SE";
		/// <summary>ダイアログのタイプ　ボイス</summary>
		public const string DIALOGUE_TYPE_VOICE = "ボイス";

		/// <summary>clear アニメーション名</summary>
		public const string DIALOGUE_ANIM_CLEAR = "clear";
		/// <summary>stop アニメーション名</summary>
		public const string DIALOGUE_ANIM_STOP = "stop";
		/// <summary>shake アニメーション名</summary>
		public const string DIALOGUE_ANIM_SHAKE = "shake";
		/// <summary>slideout アニメーション名</summary>
		public const string DIALOGUE_ANIM_SLIDEOUT = "slideout";

		/// <summary>テンプレートがinfo1か</summary>
		public const string DIALOGUE_TEMP_INFO1 = "info1";
		/// <summary>テンプレートがinfo2か</summary>
		public const string DIALOGUE_TEMP_INFO2 = "info2";

		/// <summary>左に表示させるか</summary>
		public const string DIALOGUE_POS_LEFT = "左";
		/// <summary>右に表示させるか</summary>
		public const string DIALOGUE_POS_RIGHT = "右";

		/// <summary>システムエラー（開発用途）</summary>
		public const string ERROR_SYSTEM = "mDialogueManager: システムエラーです 実機で重大な動作をする恐れあり：\u3000";
		/// <summary>ダイアログファイルがダウンロードされてないエラー</summary>
		public const string ERROR_FAIL_LOAD = "mDialogueManager: このファイルはダウンロードされてないようです： ";
		/// <summary>ローカルからダイアログファイルをロードできなかったエラー</summary>
		public const string ERROR_MAINSTORY_LOAD_Local = "mDialogueManager: Unity内でファイルが見つかりませんでした： ";
		/// <summary>BGMを背景ファイル名,音量のDictionary型で登録していない、または、不正な値が引数に渡されているエラー</summary>
		public const string ERROR_BGMLOAD_NOTREGISTER = "mDialogueManager: このBGM名は登録されていないか、BGMの指定数値が不正です：\u3000";
		///<summary>SE,Voiceファイルが未登録の場合エラー</summary>
		public const string ERROR_SELOAD_NOTREGISTER = "mDialogueManager: このSE・Voice名は登録されていないようです：\u3000";
		/// <summary>指定したSE,Voiceが見つからないエラー</summary>
		public const string ERROR_SELOAD_FAIL = "mDialogueManager: このSE・Voiceが見つかりません：\u3000";
		/// <summary>キャラクター画像が見つからないエラー</summary>
		public const string ERROR_CHARALOAD_FAIL = "mDialogueManager: このキャラクター画像が見つかりません：\u3000";

		/// <summary>カットインが見つからないエラー</summary>
		public const string WARNING_CUTIN_NOTCORRECT = "mDialogueManager: カットイン位置が正しくないと思われます";

		/// <summary>ダイアログ開始ログ出力</summary>
		public const string INFO_START_DIALOGUE = "mDialogueManager: ダイアログを開始します: ";

		/// <summary>ローカルからAudioListファイルを取得できないエラー</summary>
		public const string ERROR_AUDIOLIST_LOAD = "mDialogueManager: dialogueaudiolistがダウンロードされていません　ローカルからロードをします";
		/// <summary>ローカルからCharaPosファイルを取得できないエラー</summary>
		public const string ERROR_CHARAPOS_LOAD = "mDialogueManager: charaposlistがダウンロードされていません　ローカルからロードをします";

		/// <summary>背景にブラックを指定するときのテキスト</summary>
		public const string DIALOGUE_BG_BLACK = "black";
		/// <summary>背景にactダイアログを指定する時のテキスト</summary>
		public const string DIALOGUE_BG_ACT = "dialogue_act";

		/// <summary>背景ブラックフォルダパス</summary>
		public const string PATH_BG_BLACK = "sprite/Curtain";
		/// <summary>mainstoryフォルダパス</summary>
		public const string PATH_MAINSTORY = "mainstory/";
		/// <summary>キャラクターフォルダパス</summary>
		public const string PATH_CHARACTER = "characters/";
		/// <summary>カットインフォルダパス</summary>
		public const string PATH_CUTIN = "cutin/";
		/// <summary>背景フォルダパス</summary>
		public const string PATH_BACKGROUND = "background/";
		/// <summary>SEフォルダパス</summary>
		public const string PATH_SE = "sound/se/";
		/// <summary>BGMフォルダパス</summary>
		public const string PATH_BGM = "sound/bgm/";
		/// <summary>会話リソースフォルダパス</summary>
		public const string PATH_DIALOGUELIST = "dialogueFile/";
		#endregion

		#region 静的関数

		/// <summary>デバッグ使用するか</summary>
		public static bool isDebug = false;
		/// <summary>ローカルリソースで実行するか</summary>
		public static bool isLocalResource = false;

		/// <summary>
		/// プレイヤー名 名前
		/// </summary>
		public static string FirstName { 
			// Debug mode returns the fixed default; otherwise the scene data's name is used, and a
			// null or empty one falls back to the "first" player preference, which is empty when
			// that key was never saved.
			get {
				if (isDebug) 
					return DEFAULT_FIRSTNAME;

				string name = SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.FirstName;
				if ( string.IsNullOrEmpty( name ) )
					name = PlayerPrefs.GetString ( "first" );

				return name;
			}
		}
		/// <summary>
		/// プレイヤー名 苗字
		/// </summary>
		public static string LastName {
			// Same rules as FirstName, with the "last" preference key as fallback.
			get {
				if (isDebug) 
					return DEFAULT_LASTNAME;

				string name = SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.LastName;
				if ( string.IsNullOrEmpty( name ) )
					name = PlayerPrefs.GetString ( "last" );

				return name;
			}
		}

		/// <summary>
		/// 読み込みエラーテキストを返します
		/// </summary>
		public static string LoadErrorText {
			get {
				// The message is chosen by isLocalResource at the time of the call; the sound
				// controller appends the file name to it.
				return isLocalResource ? ERROR_MAINSTORY_LOAD_Local : ERROR_FAIL_LOAD;
			}
		}

		/// <summary>
		/// ダイアログ情報ファイルをロードする
		/// </summary>
		/// <param name="fileName">ファイル名</param>
		/// <returns>Loadしたmain.story</returns>
		public static IEnumerator LoadMainStoryCo( string fileName, MonoBehaviour i_mono, bool daily = false ) {

			// Outside debug mode the cache is tried first and the file server only when no cached
			// file exists; debug mode ignores both and reads Resources.
			if ( !isDebug ) {

				mainStory mainst = null;

				// キャッシュにダイアログファイルがあるか確認
				if ( File.Exists ( SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath + fileName ) ) {
					// ローカルキャッシュからロード
					AssetBundle bundle = AssetBundle.LoadFromFile ( Path.Combine ( SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath, fileName ) );
					// If the cached file cannot be opened as a bundle, nothing is yielded and the
					// caller gets no story.
					if ( bundle ) {
						// AssetBundleからファイルをロード
						mainst = bundle.LoadAsset<mainStory> ( string.Format ( "{0}.asset", fileName ) );

						yield return mainst;

						// Unloading with false releases the bundle but keeps the already loaded
						// story object alive.
						bundle.Unload ( false );

						yield break;
					}

				} else {
					// ファイルサーバーから取得
					string fullPath = string.Empty;

					// Daily dialogues come from a fixed folder on the server; other names go
					// through the file table path.
					if ( daily ) fullPath = SingletonMonoBehaviour<DLManager>.Instance.UrlBuilder ( DLManager.FileServerPath + "contents/daily_dialogue/" + fileName );
					else fullPath = SingletonMonoBehaviour<DLManager>.Instance.UrlBuilder ( DLManager.FileServerPath + DLManager.FileTablePath ( fileName ) );

					using ( WWW www = new WWW ( fullPath ) ) {
						// The request is yielded as a value here; the loop below is a second wait
						// that only matters if the request is not yet done.
						yield return www;

						while ( !www.isDone ) {
							yield return 0;
						}

						// On a download error the using block ends and the coroutine finishes
						// without yielding a story.
						if ( string.IsNullOrEmpty ( www.error ) ) {
							AssetBundle bundle = www.assetBundle;
							mainst = bundle.LoadAsset<mainStory> ( string.Format ( "{0}.asset", fileName ) );

							yield return mainst;

							bundle.Unload ( false );

							yield break;
						}
					}
				}

			} else {

				 // Loaded synchronously from "mainstory/" plus the file name.
				 yield return Resources.Load<mainStory> ( PATH_MAINSTORY + fileName );

			}

		}

		/// <summary>
		/// 背景用のメインストーリーをロードする
		/// </summary>
		/// <param name="fileName">String.</param>
		/// <param name="i_mono">I mono.</param>
		public static IEnumerator LoadBGCo( string fileName, MonoBehaviour i_mono ) {

			// キャッシュに画像ファイルがあるか確認
			if ( File.Exists ( SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath + fileName ) ) {
				// ローカルキャッシュから画像をロード
				using (WWW www = new WWW("file://" + SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath + fileName)) {

					yield return www;

					if ( string.IsNullOrEmpty ( www.error ) ) {
						AssetBundle bundle = www.assetBundle;

						//先ずはJPGから、見つからなければPNGを読み込む
						Sprite sp = bundle.LoadAsset<Sprite> ( string.Format ( "{0}.jpg", fileName ) );
						// Asset names carry the extension: for "town" the bundle is searched for
						// "town.jpg" and then "town.png"; if neither exists a null sprite is
						// yielded.
						if ( sp == null ) {
							//見つからなければPNGから取ってくる
							sp = bundle.LoadAsset<Sprite> ( string.Format ( "{0}.png", fileName ) );
						}
						yield return sp;

						bundle.Unload ( false );

						yield break;
					}
					// ローカルキャッシュからのロードが失敗したとき
					if (isDebug) {
						// This Resources fallback applies only in debug mode; otherwise nothing is
						// yielded after the failed request.
						yield return Resources.Load<Sprite> ( PATH_BACKGROUND + fileName );
						yield break;
					}
				}
			} else {
				// ファイルサーバーから取得
				string fullPath = SingletonMonoBehaviour<DLManager>.Instance.UrlBuilder ( DLManager.FileServerPath + DLManager.FileTablePath ( fileName ) );

				// The server branch has no fallback: a failed download yields only the request.
				using ( WWW www = new WWW ( fullPath ) ) {
					yield return www;

					while ( !www.isDone ) {
						yield return 0;
					}

					if ( string.IsNullOrEmpty ( www.error ) && www.isDone ) {
						AssetBundle bundle = www.assetBundle;

						//先ずはJPGから、見つからなければPNGを読み込む
						Sprite sp = bundle.LoadAsset<Sprite> ( string.Format ( "{0}.jpg", fileName ) );
						if ( sp == null ) {
							//見つからなければPNGから取ってくる
							sp = bundle.LoadAsset<Sprite> ( string.Format ( "{0}.png", fileName ) );
						}
						yield return sp;

						bundle.Unload ( false );

						yield break;
					}

				}
			}

		}

		public static IEnumerator LoadBGMCo( string fileName, MonoBehaviour i_mono ) {

			// BGM is not fetched from the server here: without local resources only the cache is
			// read, and a failed read falls back to Resources only in debug mode.
			if ( !isLocalResource ) {

				// ローカルキャッシュからBGMをロード
				using (WWW www = new WWW("file://" + SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath + fileName)) {

					yield return www;

					if ( string.IsNullOrEmpty ( www.error ) ) {
						AssetBundle bundle = www.assetBundle;
						// The clip is looked up as the file name plus ".mp3", so "theme" becomes
						// "theme.mp3".
						yield return bundle.LoadAsset<AudioClip>( string.Format ( "{0}.mp3", fileName ) );
						bundle.Unload ( false );

					} else if ( isDebug ) {
						yield return Resources.Load<AudioClip> ( PATH_BGM + fileName );
					}

				}

			} else {

				yield return Resources.Load<AudioClip>( PATH_BGM + fileName );

			}

		}

		/// <summary>
		/// A table is yielded from the cache bundle when it contains one, and from Resources
		/// otherwise: when local resources are chosen, when the cached file cannot be read, or when
		/// the bundle lacks the asset; the Resources load itself may still yield null.
		/// </summary>
		public static IEnumerator LoadAudioListCo() {

			if ( !isLocalResource ) {

				// ローカルキャッシュからロード
				using (WWW www = new WWW("file://" + SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath + AUDIOLIST_FILENAME)) {

					yield return www;

					if ( string.IsNullOrEmpty ( www.error ) ) {
						AssetBundle bundle = www.assetBundle;
						dialogueAudioList audiolist = bundle.LoadAsset<dialogueAudioList> ( string.Format ( "{0}.asset", AUDIOLIST_FILENAME ) );
						if ( audiolist ) {
							yield return audiolist;
						} else {
							Debug.LogError( "このAudioListは壊れていて、使用することができません。ローカルからとります");
							yield return Resources.Load<dialogueAudioList> ( PATH_DIALOGUELIST + AUDIOLIST_FILENAME );
						}
						// The bundle is unloaded after the table, or its Resources replacement,
						// has been yielded.
						bundle.Unload ( false );

					} else {
						Debug.LogError ( ERROR_AUDIOLIST_LOAD );
						yield return Resources.Load<dialogueAudioList> ( PATH_DIALOGUELIST + AUDIOLIST_FILENAME );
					}

				}

			} else {

				yield return Resources.Load<dialogueAudioList>( PATH_DIALOGUELIST + AUDIOLIST_FILENAME );

			}

		}

		/// <summary>
		/// Same fallback order as LoadAudioListCo, for the character position list stored under
		/// "charaposlist".
		/// </summary>
		public static IEnumerator LoadCharaPosListCo() {

			if ( !isLocalResource ) {

				// ローカルキャッシュからロード
				using (WWW www = new WWW("file://" + SingletonMonoBehaviour<SceneDataManager>.Instance.GameData.CachePath + CHARAPOSLIST_FILENAME)) {

					yield return www;

					if ( string.IsNullOrEmpty ( www.error ) ) {
						AssetBundle bundle = www.assetBundle;
						charaPosList charapos = bundle.LoadAsset<charaPosList> ( string.Format ( "{0}.asset", CHARAPOSLIST_FILENAME ) );
						if ( charapos ) {
							yield return charapos;
						} else {
							Debug.LogError( "このcharaPosListは壊れていて、使用することができません。ローカルからとります。");
							yield return Resources.Load<charaPosList> ( PATH_DIALOGUELIST + CHARAPOSLIST_FILENAME );
						}
						bundle.Unload ( false );

					} else {
						// A missing or unreadable cached position list is logged as an error and
						// replaced from Resources.
						Debug.LogError ( ERROR_CHARAPOS_LOAD );
						yield return Resources.Load<charaPosList> ( PATH_DIALOGUELIST + CHARAPOSLIST_FILENAME );
					}

				}

			} else {

				yield return Resources.Load<charaPosList>( PATH_DIALOGUELIST + CHARAPOSLIST_FILENAME );

			}

		}

		#endregion

	}
}
