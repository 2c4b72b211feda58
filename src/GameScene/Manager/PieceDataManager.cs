/*
 * Builds a table of piece records from PieceInfoDataSchema and parses an optional cached JSON file
 * of per-piece timed actions. Awake publishes the instance through the static read field, and
 * ReadPieceInfo must then be called to fill both tables. ReadPieceInfo runs ReadInfo first and
 * ReadSuperPieceInfo second. The record table is static and keyed by the id as a string, so
 * GetPieceData can be called without an instance. The action tables are instance fields.
 */
using UnityEngine;
using GameScene.Object;
using SimpleJSON;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine.EventSystems;
using System.Diagnostics;

namespace GameScene.Manager {

public class PieceDataManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so it holds the most recently awakened instance.
	/// </summary>
	public static PieceDataManager read;
	[SerializeField]
	string path;
	private static Dictionary<string, PieceDataStruct> pieceData = new Dictionary<string, PieceDataStruct>();
	/// <summary>
	/// Keyed first by piece id, then by timing id; each timing holds the parsed function list.
	/// </summary>
	public Dictionary<int,Dictionary<int, GameScene.Manager.PieceManager.pieceFuction>> superPieceData = new Dictionary<int, Dictionary<int, GameScene.Manager.PieceManager.pieceFuction>>();
	/// <summary>
	/// Maps a piece id to the value of its "equal" field; such pieces get no entry in
	/// superPieceData.
	/// </summary>
	public Dictionary<int, int> equalPieceAction = new Dictionary<int, int>();
	public struct PieceDataStruct
	{
		public int Id;
		public int Class;
		public int Hp;
		public int Type;
		public int State;
		public int Move;
		public int Drop;
		public int Instance;
		public int InstaRate;
		public int Acquition;
		public int Limit;
		public int[] Target;// 0 = none,1 = aoyama,2 = seki,3 = natsume,4 = imaoji,5 = watabe,6 = asagiri
		public string SystemName;
		public string Path;
		public string[] Images;
		public string[] Clip;
		public int[] Particle;
	}

	void Awake () {
		read = this;
	}
	
	public void ReadPieceInfo()
	{
		ReadInfo();
		ReadSuperPieceInfo ();

	}

	public static PieceDataStruct GetPieceData( int id )
	{
		// An unknown id is logged and answered with the record stored under key "44"; if that key
		// is also absent, the indexer throws.
		if( pieceData.ContainsKey( id.ToString() ) )
		{
			return pieceData[id.ToString ()];
		}
		UnityEngine.Debug.LogError( "Puzzle Id Fail = " + id );
		return pieceData ["44"];
    
	}

	void ReadInfo()
	{
		PieceManager.action.LoadParticleInit();
		// Cleared first so a repeated load replaces the records instead of throwing on duplicate
		// keys in Add.
		pieceData.Clear();
		int length = PieceInfoDataSchema.instance.info.PieceInfo.Length;
		for (int i = 0; i < length; i++ ){
			PieceInfoDataSchema._pieceInfo pieceInfo = PieceInfoDataSchema.instance.info.PieceInfo [i];
			PieceDataStruct pieceData = new PieceDataStruct ();
			// Rows with id -2 are skipped and never enter the table.
			if( pieceInfo.Id == -2 ) continue;
			pieceData.Id = pieceInfo.Id;
			pieceData.Class = pieceInfo.Class;
			pieceData.Hp = pieceInfo.Hp;
			pieceData.Type = pieceInfo.Type;
			pieceData.State = pieceInfo.State;
			pieceData.Move = pieceInfo.Move;
			pieceData.Drop = pieceInfo.Drop;
			pieceData.Acquition = pieceInfo.Acquisition;
			pieceData.Limit = pieceInfo.Limit;
			pieceData.SystemName = pieceInfo.SystemName;
			pieceData.Images = new string[pieceInfo.Image.Length];
			for (int j = 0; j < pieceData.Images.Length; j++) {
				pieceData.Images [j] = pieceInfo.Image [j].Image;
			}
			pieceData.Clip = new string[pieceInfo.Clip.Length];
			for (int j = 0; j < pieceData.Clip.Length; j++) {
				pieceData.Clip [j] = pieceInfo.Clip [j].Clip;
			}
			pieceData.Particle = new int[pieceInfo.Particle.Length];
			for (int j = 0; j < pieceData.Particle.Length; j++) {
				pieceData.Particle [j] = pieceInfo.Particle [j];
			}

			pieceData.Target = new int[pieceInfo.Target.Length];
			for (int j = 0; j < pieceData.Target.Length; j++) {
				pieceData.Target [j] = pieceInfo.Target [j];
			}

			pieceData.Path = pieceInfo.Path;
			PieceDataManager.pieceData.Add( pieceData.Id.ToString(), pieceData );
		}
	}

	void ReadSuperPieceInfo()
	{
		Stopwatch sw = Stopwatch.StartNew();
		string path = Application.temporaryCachePath + "/SPInfo.json";
		// A missing cache file leaves both action tables unchanged and logs nothing.
		if (!File.Exists(path))
		{
			sw.Stop();
			return;
		}
		string jsonText = File.ReadAllText(path);
		if (jsonText == null)
		{
			sw.Stop();
			return;
		}
		JSONNode loadData = JSON.Parse(jsonText);

	    // Nothing here clears the action tables, and Dictionary.Add throws on an id that is
	    // already present.
	    for (int i = 0; i < loadData["pieceActionInfo"].Count; i++)
	    {
			int PieceId = loadData ["pieceActionInfo"] [i] ["id"].AsInt;
			if (loadData ["pieceActionInfo"] [i] ["equal"] != null) {
				equalPieceAction.Add (	PieceId, loadData ["pieceActionInfo"] [i] ["equal"].AsInt);
			} else {

			Dictionary<int, GameScene.Manager.PieceManager.pieceFuction> funcTemplate = new Dictionary<int, GameScene.Manager.PieceManager.pieceFuction> ();
			for (int j = 0; j < loadData ["pieceActionInfo"] [i] ["timing"].Count; j++) {
				GameScene.Manager.PieceManager.pieceFuction functValues = new GameScene.Manager.PieceManager.pieceFuction ();

				
					int funcId = loadData ["pieceActionInfo"] [i] ["timing"] [j] ["id"].AsInt;
				functValues.funcValue = new GameScene.Manager.PieceManager.PieceFuctionValue[loadData ["pieceActionInfo"] [i] ["timing"] [j] ["function"].Count];
					for (int k = 0; k < functValues.funcValue.Length; k++) {
						// -1 marks an empty next slot; it stays -1 unless the matching dotted part
						// holds a number.
						functValues.funcValue [k].nextFunct = -1;
						functValues.funcValue [k].nextFunct2 = -1;
					// Each function string is "index.next.next2@param@param...": "3.5.@10@abc"
					// gives index 3, nextFunct 5, nextFunct2 -1 and params {10, "abc"}. The head
					// needs at least two dots, and each non-empty part must parse as an int, or
					// Parse and indexing throw.
					string[] strFunc = ((string)loadData ["pieceActionInfo"] [i] ["timing"] [j] ["function"] [k]).Split ('@');
						string[] titles = strFunc [0].Split ('.');
						functValues.funcValue [k].index = Int32.Parse (titles [0]);
						if (titles [1] != string.Empty) {
							functValues.funcValue [k].nextFunct = Int32.Parse (titles [1]);
						}
						if (titles [2] != string.Empty) {
							functValues.funcValue [k].nextFunct2 = Int32.Parse (titles [2]);
						}
						functValues.funcValue [k].param = new object[strFunc.Length - 1];
						for (int l = 0; l < functValues.funcValue [k].param.Length; l++) {
							int intValue;
							// Params that parse as ints are stored boxed as int, and all others as
							// strings.
							if (Int32.TryParse (strFunc [l + 1], out intValue)) {
								functValues.funcValue [k].param [l] = intValue;
							} else {
								functValues.funcValue [k].param [l] = strFunc [l + 1];
							}
						}
					}
					funcTemplate.Add (funcId, functValues);
				}
				superPieceData.Add (PieceId, funcTemplate);
			}
	    }
		sw.Stop();
		var resultTime = sw.ElapsedMilliseconds;
		UnityEngine.Debug.LogError( "super piece load time : " + resultTime);


	}

}
}
