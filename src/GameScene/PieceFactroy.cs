/*
 * Startup loader for puzzle piece data, run from Awake. It reads a cached version file to seed the
 * static version strings, then fetches a remote manifest and downloads the piece info, a script
 * DLL and SP info whenever the manifest's version differs from the one held. Downloads go to the
 * temporary cache, and the DLL is then loaded into an ILRuntime domain before loadComplete is set.
 * The download coroutines share the netFail retry counter and the versionChanged flag. It also
 * keeps a sprite table filled from Resources, and creates pieces by type name, from asset bundles
 * or from the script domain.
 */
using UnityEngine;
using System.Collections;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Mdb;
using Mono.Cecil.Pdb;
using ILRuntime.CLR.TypeSystem;
using ILRuntime.CLR.Method;
using ILRuntime.Runtime.Enviorment;
using ILRuntime.Runtime.Intepreter;
using ILRuntime.Runtime.Stack;
using ILRuntime.Reflection;
using ILRuntime.CLR.Utils;
using System;
using ILRuntime;
using System.IO;
using GameScene.Object;
using System.Collections.Generic;
using torretroLib;
using multi;
using LoadAsset;



namespace GameScene
{
	public class PieceFactroy : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake; the static helpers below read through it, so they need Awake to have run
		/// first.
		/// </summary>
		public static PieceFactroy instance;

		/// <summary>
		/// Stays false if a timeout path ends GetTextVer early, because only the end of GetTextVer
		/// sets it.
		/// </summary>
		public static bool loadComplete;
		bool versionChanged;
		/// <summary>
		/// Defaults used when no cached manifest line matches; each is compared with the manifest
		/// to decide whether to download.
		/// </summary>
		private static string dllVer = "1";
		private static string infoVer = "1";
		private static string spiVer = "1";

		/// <summary>
		/// Timeout counter shared by every download coroutine; GetTextVer resets it to zero after
		/// its own request finishes.
		/// </summary>
		int netFail;


		ILRuntime.Runtime.Enviorment.AppDomain appdomain;

		Dictionary<string,Sprite> gimSpriteDic = new Dictionary<string,Sprite>();
		static string[] spriteName = {"piecex80", "gimmickx80","eventgimx80","eventgimx80_2"};	


		string applyVer = "1";
		static string[] piecex80 = {
		};

		void Awake ()
		{
			loadComplete = false;
			instance = this;
			applyVer = Application.version;
			// Non-debug builds take the Android version name, and debug builds take a configured
			// version; manifest lines are matched against this value.
			if (!Debug.isDebugBuild)
			{
				applyVer = AndroidVersionCheck.GetAppVersionName_Android();
			}
			else
			{
				applyVer = SceneDataManager.Instance.GameData.DebugAppVersion;
			}

			Debug.LogWarning("application Ver :" + applyVer);

			if (File.Exists (Application.temporaryCachePath + "/puzVer.txt"))
			{
				string dummy = File.ReadAllText (Application.temporaryCachePath + "/puzVer.txt");
				SetVer (dummy);
			}
			else
			{
				StartGetVerProcess();
			}

			LoadSprites ();
		}

		void Start()
		{
		}

		void SetVer (string verTextDummy)
		{
			// Lines have the form kind#appVersion#version. For example, with applyVer "1.2", the
			// line "dll#1.2#5" sets dllVer to "5". Here only exact version matches count, not
			// "all".
			StringReader txtReader = new StringReader( verTextDummy );
			string dummy;
			while (( dummy = txtReader.ReadLine( )) != null) {
				string[] str = dummy.Split('#');
				if (str.Length >= 2) {

						if (str[0] == "inf" && str[1] == applyVer)
						{
							infoVer = str[2];
						}

						if (str[0] == "dll" && str[1] == applyVer)
						{
							dllVer = str[2];
						}

						if (str[0] == "spi" && str[1] == applyVer)
						{
							spiVer = str[2];
						}
				}
			}
			// Runs after the cached versions are applied, so unchanged items are skipped in
			// GetTextVer.
			StartGetVerProcess();
		}

		void StartGetVerProcess()
		{
			if (Application.bundleIdentifier == "com.colyinc.standMyHeroesDebug")
			{
				infoVer = "1000";
				applyVer = "1.1";
			}
			// Zeroed here so each manifest attempt starts with a full retry allowance.
			netFail = 0;
			StartCoroutine(GetTextVer());
		}

		void Error()
		{
			Debug.LogError("PieceFactroy : LoadFail - timeOut");
			// Marks the piece info schema before the timeout error window is shown.
			PieceInfoDataSchema.instance.TestSave = true;
			SceneDataManager.Instance.ErrorWindow.Execute (ERROR_TYPE.Timeout);
		}

		public IEnumerator GetTextVer()
		{
			string url = "https://cdn.puzzle.example/puzzle_data/puzVer.txt";
			if (Application.bundleIdentifier == "com.colyinc.standMyHeroesDebug")
			{
				url = "https://files.puzzle.example/debug/puzVer.txt";
			}
				bool infoLoad = false;

			using (WWW www = new WWW(url))
			{
				float time = Time.time;
				while (!www.isDone) {
					yield return null;
					// A 2 second timeout starts a fresh copy of this coroutine and ends this one.
					// With netFail starting at zero, the sixth straight timeout makes netFail 6
					// and raises Error instead.
					if (Time.time - time > 2.0f)
					{
						netFail++;
						if (netFail > 5)
						{
						     // エラー //
							Error();
						}
						else
						{
							instance.StartCoroutine(GetTextVer());
						}
						yield break;
					}
				}
				netFail = 0;

				if (string.IsNullOrEmpty(www.error) && www.isDone && www.text != null)
				{
					Debug.Log ("PieceFactroy : puzzleVer - LoadSucess");
					StringReader txtReader = new StringReader( www.text );
					string dummy = string.Empty;
					while (( dummy = txtReader.ReadLine( )) != null) {
						string[] str = dummy.Split('#');
						if (str.Length >= 2)
						{
							Debug.Log (dummy);
							// infoLoad limits the info download to the first matching inf line
							// whose version differs. Each dll and spi line can still start its own
							// download.
							if (str[0] == "inf" && !infoLoad)
							{
								if (str[1] == applyVer || str[1] == "all")
								{
									if(infoVer != str[2])
									{

										infoLoad = true;
					                    Debug.Log ("PieceFactroy : infoVer - LoadSucess :"+ dummy);
										// Each download is awaited before the next manifest line
										// is read, so the requests run one at a time.
										yield return instance.StartCoroutine(getPieceInfo(str[2]));
									}
								}
							}

							if (str[0] == "dll")
							{
								if (str[1] == applyVer || str[1] == "all")
								{
									if(dllVer != str[2])
									{
										Debug.Log ("PieceFactroy : dllVer - LoadSucess :"+ dummy);
										yield return instance.StartCoroutine(getPieceDLL(str[2]));
									}
								}
							}
							if (str[0] == "spi")
							{
								if (str[1] == applyVer || str[1] == "all")
								{
									if(spiVer != str[2])
									{
						                Debug.Log ("PieceFactroy : spiVer - LoadSucess :"+ dummy);
										yield return instance.StartCoroutine(getSPInfo(str[2]));
									}
								}
							}
						}
					}
				}

				if (versionChanged)
				{
					// Writing the manifest only after a successful download lets the next Awake
					// skip items that are already current.
					File.WriteAllText( Application.temporaryCachePath +"/puzVer.txt",www.text);
				}

				if(!infoLoad){
					Debug.Log ("PieceFactroy : infoVer - Version already UptoDate :"+ infoVer);
					Debug.Log (" or PieceFactroy : infoVer - NotAvailable :");
					// With no info download this run, the data comes from Resources instead.
					instance.getInfoFromResources();
				}

				// This runs after any DLL download, so a newly fetched DLL is loaded in the same
				// session.
				LoadHotFixDll ();
				loadComplete = true;
			}
		}

		public IEnumerator getPieceInfo(string ver)
		{
			if (ver == "legacy")
			{
				// "legacy" maps to the unversioned file name.
				ver = string.Empty;
			}

			string pieceinfoURL = "https://cdn.puzzle.example/puzzle_data/pieceinfow"+ver+".ssk";
			if (Application.bundleIdentifier == "com.colyinc.standMyHeroesDebug")
			{
				ver = "1.4.000";
				pieceinfoURL = "https://files.puzzle.example/debug/pieceinfowJB.ssk";
			}
			using (WWW www = new WWW(pieceinfoURL))
			{
				float time = Time.time;
				while (!www.isDone) {
					yield return null;
					if (Time.time - time > 14.0f)
					{
						Debug.LogError ("PieceFactroy : info - loadError");
						netFail++;

						if (netFail > 3)
						{
						     // エラー //
							Error();
						}
						else
						{
							// Unlike the manifest retry, this awaits the retry, so GetTextVer
							// waits for it. ver is already empty for legacy, so the URL stays the
							// same.
							yield return instance.StartCoroutine(getPieceInfo(ver));
						}
						yield break;
					}
				}
				netFail = 0;

				if (string.IsNullOrEmpty(www.error) && www.isDone)
				{

					// Marks the manifest for caching and records the new version so later runs
					// skip this download.
					versionChanged = true;
					infoVer = ver;
					Debug.Log ("PieceDataManager : PieceInfo LoadSucess from Server");
					File.WriteAllBytes( Application.temporaryCachePath +"/pieceinfow.ssk",www.bytes);
					PieceInfoDataSchema.instance.readPieceInfo(www.bytes);
				}
				else{
					Debug.LogError("PieceDataManager : pieceinfo Load Failed From Server: " + pieceinfoURL);
					// A download error, as opposed to a timeout, falls back to Resources instead
					// of retrying.
					instance.getInfoFromResources();
				}
			}
		}
		void getInfoFromResources(){

			Debug.Log("PieceFactroy : Trying load pieceInfo from Resources");
			PieceInfoDataSchema.instance.LoadData ();
		}

		public IEnumerator getPieceDLL(string ver)
		{
			using (WWW www = new WWW("https://cdn.puzzle.example/puzzle_data/DLLProject"+ver+".dll"))
			{
				float time = Time.time;
				while (!www.isDone) {
					yield return null;
					// A 5 second timeout; the fourth straight timeout calls Error.
					if (Time.time - time > 5.0f)
					{
						netFail++;
						if (netFail > 3)
						{
						     // エラー //
							Error();
						}
						else
						{
							yield return instance.StartCoroutine(getPieceDLL(ver));
						}
						yield break;
					}
				}
				netFail = 0;
				if (string.IsNullOrEmpty(www.error) && www.isDone)
				{
					versionChanged = true;
					dllVer = ver;
					Debug.LogError ("PieceFactroy : dll - LoadSucess"+ ver);
					// Only cached here. LoadHotFixDll reads this file later.
					File.WriteAllBytes( Application.temporaryCachePath +"/DLLProject.dll",www.bytes);
				}
			}
		}

		public IEnumerator getSPInfo(string ver)
		{
			string url ="https://cdn.puzzle.example/puzzle_data/SPIinfo"+ver+".json";
			if (Application.bundleIdentifier == "com.colyinc.standMyHeroesDebug")
			{
				ver = "1.4.000";
				url = "https://files.puzzle.example/debug/SPInfo.json";
			}
			using (WWW www = new WWW(url))
			{
				float time = Time.time;
				while (!www.isDone) {
					yield return null;
					// A 7 second timeout allows one retry; the second straight timeout calls
					// Error.
					if (Time.time - time > 7.0f)
					{

						netFail++;
						if (netFail > 1)
						{
						     // エラー //
							Error();
						}
						else
						{
							yield return instance.StartCoroutine(getSPInfo(ver));
						}
						yield break;
					}
				}
				netFail = 0;
				if (string.IsNullOrEmpty(www.error) && www.isDone)
				{
					versionChanged = true;
					spiVer = ver;
					Debug.LogError ("PieceFactroy : spi - LoadSucess"+ ver);
					File.WriteAllText( Application.temporaryCachePath +"/SPInfo.json",www.text );
				}
			}
		}

		public static T getPieceInstance<T>(string name) where T : PieceCore
		{
			

			// Type.GetType needs an assembly-qualified name for types outside the calling assembly
			// and the core library. A failed lookup logs the name and returns null.
			Type type = Type.GetType (name);
			if (type != null) {

						return (T)Activator.CreateInstance (type);
			}
				Debug.LogError("No such type named " + name);
				return default(T);
		}
		public static Gimmick getPieceInstaceAsset(string name)
		{
			// The bundle file and the prefab inside it share the given name.
			AssetBundle gimPiece = AssetBundle.LoadFromFile (Path.Combine(SceneDataManager.Instance.GameData.CachePath, name));

			if(gimPiece != null)
			{
				GameObject pref = gimPiece.LoadAsset<GameObject>(name);
				Debug.Log("<color=\"green\">"+name+": SE Load Succeed</color>");
				// Unload(false) frees the bundle but keeps the loaded prefab usable for
				// Instantiate.
				gimPiece.Unload(false);
				pref = GameObject.Instantiate(pref);
		
				if(pref)
				{
					// Returns the Gimmick on the new instance, or null if it has none.
					return pref.GetComponent<Gimmick>();
				}
			}
			return null;
		}



		public void LoadHotFixDll(){

			// This may also be a DLL cached by an earlier run when no new version was downloaded.
			if (File.Exists (Application.temporaryCachePath +"/DLLProject.dll"))
			{
				byte[] dllBytes = File.ReadAllBytes(Application.temporaryCachePath +"/DLLProject.dll");
				if (dllBytes != null)
				{

					appdomain = new ILRuntime.Runtime.Enviorment.AppDomain();
					using (MemoryStream fs = new MemoryStream(dllBytes))
					{
						// The stream is disposed after this using block ends.
						appdomain.LoadAssembly(fs, null, new PdbReaderProvider());
					}
					// The adaptor lets script classes derive from PieceCore so they can be handled
					// as native pieces.
					appdomain.RegisterCrossBindingAdaptor(new PieceCoreAdapter());
					Debug.LogWarning ("HotFIx準備完了");
				}
			}
		}
		public GameScene.Object.PieceCore getDllGimmickInstace(string name)
		{
			Debug.LogWarning ("hotFix : class : " + name);
			if (appdomain != null)
			{
				
				IType type;
				// Returns null when no DLL was loaded or the domain has no type with this name.
				if (appdomain.mapType.TryGetValue(name,out type))
				{
					return appdomain.Instantiate<GameScene.Object.Gimmick>(name,null);
		        }
					
			}
			return null;
		}

		static void LoadSprites()
		{
			// Names must be unique across all sheets, because Add throws on a repeated key.
			instance.gimSpriteDic.Clear();

			for (int i = 0; i < spriteName.Length; i++)
			{
				Sprite[] dummy = Resources.LoadAll<Sprite>(spriteName[i]);
				foreach (var sprite in dummy)
				{
					instance.gimSpriteDic.Add(sprite.name,sprite);
				}
			}
		}
		static IEnumerator LoadSpritesFromBundle()
		{
			// Runs once, and only adds sprites whose names are not already in the table.
			for (int i = 0; i < 1; i++)
			{
				using (WWW www = new WWW("https://files.puzzle.example/debug/bundle_piece/OSX/bundle_piece/piecex80"))
				{
					yield return www;
					while (!www.isDone) 
					{
						yield return null;
					}
					Sprite[] sprites = www.assetBundle.LoadAllAssets<Sprite>();
					www.assetBundle.Unload(false);
					for (int j = 0; j < sprites.Length; j++)
					{
						if (!instance.gimSpriteDic.ContainsKey(sprites[j].name) )
						{
							Debug.Log("sp : " + sprites[j].name);
							instance.gimSpriteDic.Add(sprites[j].name,sprites[j]);
						}
						Resources.UnloadUnusedAssets();
					}
				}
			}
		}


		public static Sprite GetSprite(string name)
		{
			if (instance.gimSpriteDic.ContainsKey(name))
				return instance.gimSpriteDic[name];
			else
			{
				Debug.LogWarning ("Gimmick no image : "+name);
				// Unknown names fall back to the sprite named "dummy", which must exist in the
				// loaded sheets or the lookup throws.
				return instance.gimSpriteDic["dummy"];
			}
		}
	}
}
