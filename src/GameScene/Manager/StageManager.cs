/*
 * Holds the current stage's settings in static state. InitSTG reads one stage data record and
 * fills the move or time limits, clear type, star thresholds, targets, drop table and piece map,
 * plus the weather arrays on PieceManager.action. It also preloads particles and audio for every
 * droppable piece. Later calls scale target counts and drop rates. SubSkillInit fills four party
 * sub-skill slots, which the turn changers adjust and redraw through SkillManager. InitSTG must
 * run first, because it allocates those slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using torretroLib;
using multi;
using SimpleJSON;

namespace GameScene.Manager
{
	public class StageManager : MonoBehaviour
	{
		public static int StageTutorial{get;private set;}
		public static string dialogueFileA;
		public static string dialogueFileB;
		public static List<string> gimTutorial = new List<string>();

		//パーティスキルリーダー名
		public static string leaderSkillName = "リーダースキルなし！！";

		/// <summary>
		/// Chosen by InitSTG from the stage record's move count, target score and target list.
		/// </summary>
		public enum StageType
		{
			time,
			move,
			evi
		}
		public static StageType CurStageType{ get; private set; }

		/// <summary>
		/// InitSTG sets this in order, so a later step overrides an earlier one: evi, then target,
		/// then score.
		/// </summary>
		public enum ClearType
		{
			target = 1, //ターゲットスキルクリア
			score = 3,	//スコアアップ
			evi = 5	//エビタワーかコインゲットクリア
		}
		public static ClearType CurClearType{ get; private set; }

		public enum Aff{
			MATORI = 1,
			POLICE = 2,
			CELEB = 3,
			BROTHER = 4,
			KUJO = 5,
			OTHERS = 6,
			LABOS = 7,
			Length = 8,
		}

		//ステージ読み込み
		private static TorretroStageData.gameStageData stageSTG;
		private static TorretroStageData._pieceMapOne[] pieceMap;


		//move movecount
		//timeAttack movecount  switch
		private static int moveCount;
		private static int continueMoveCount;
		private static int pieceLimit;
		private static int timeCount;
		private static int dynaCount;

		//スコアタゲット
		public struct target
		{
			public int id;
			public int state;
			public int type;
			public int count;
		}

		public struct pieceDrop
		{
			public int id;
			public int state;
			public int type;
			public int acquisition;
			public int probability;
		}

		private static int[] starScore = new int[3];
		private static int[] expRate = new int[3];
		public static int TargetScore;
		private static target[] targets;
		private static pieceDrop[] drops;
		private static int dropCnt;
		public static bool timeSpeed = false; //ステージの速度
	

		public static int MapID = 1;
		public static int StageID = 1;
		//map
		public static TorretroStageData._pieceMapOne[] PieceMap{
			get{
				return pieceMap;
			}
			set{
				pieceMap = value;
			}
		}

		/// <summary>
		/// Assigning adds the value to the stored count instead of replacing it, so MoveCount = -1
		/// takes one move away. InitSTG writes the field directly to reset it.
		/// </summary>
		public static int MoveCount
		{
			get 
			{
				return moveCount;
			}
			set 
			{
				moveCount += value;
			}
		}

		public static int ContinueMoveCount
		{
			get
			{
				return continueMoveCount;
			}
			set
			{
				continueMoveCount = value;
			}
		}
		public static int PieceLimit
		{
			get
			{
				return pieceLimit;
			}
			private set
			{
				pieceLimit = value;
			}
		}
		/// <summary>
		/// Also accumulates: assigning 10 adds ten to the remaining time.
		/// </summary>
		public static int TimeCount
		{
			get 
			{
				return timeCount;
			}
			set 
			{
				timeCount += value;
			}
		}
		public static int DynaCount
		{
			get 
			{
				return dynaCount;
			}
			set 
			{
				dynaCount = value;
			}
		}
		/// <summary>
		/// Returns the array itself, so changes made by callers alter the stored thresholds.
		/// </summary>
		public static int[] StarScore{
			get{
				return starScore;
			}
		}
		
		public static int[] ExpRate{
			get{
				return expRate;
			}
		}

		public static int targetCnt{ get; private set; }
		public static target[] Target{
			get{
				return targets;
			}
		}
		
		public static pieceDrop[] PieceDrop{
			get{
				return drops;
			}
		}
		
		//スコアタ目標カウント変更
		public static void TargetCount(float num){
			for (int i = 0; i < targetCnt; i++){
				float dummy = targets[i].count;
				
				dummy *= num;
				
				// Rounds up. A count of 5 scaled by 0.5 gives 2.5 and becomes 3, so a positive
				// count stays at least 1 while num is positive.
				targets[i].count = (int) System.Math.Ceiling(dummy);
			}
		}
		
		
		//ピースドロップチェンジ
		public static void DropFrequency(float num,PieceManager.PieceState state,PieceManager.PieceType type)
		{
			for (int i = 0; i < dropCnt; i++){
				int _state = drops[i].state;
				int _type = drops[i].type;
				// Only entries whose state and type both match are scaled.
				if ((int)state == _state && (int)type == _type){
					float dummy = drops[i].probability;
					
					dummy *= num;
					
					// Rounds down. A probability of 7 scaled by 0.5 gives 3.5 and becomes 3.
					drops[i].probability = (int)System.Math.Floor(dummy);
				}
			}
		}
		
		/// <summary>
		/// Because the TimeCount setter accumulates, this adds num to the remaining time rather
		/// than setting it.
		/// </summary>
		public void TimerChange(int num)
		{
			TimeCount = num;
		}
		/// <summary>
		/// Adds num to the remaining moves through the accumulating MoveCount setter.
		/// </summary>
		public void MoveChange(int num)
		{
			MoveCount = num;
		}

		public static void InitSTG(TorretroStageData.gameStageData stageData){
			// A continue count of 0 falls back to 5. A piece limit of 0 or -2 falls back to 6. A
			// DynaCount of -2 becomes 0.
			stageSTG = stageData;


			//コンティニュー回数------------------
			if (stageSTG.ContinueNum == 0) ContinueMoveCount = 5;
			else ContinueMoveCount = stageSTG.ContinueNum;
			//手持ちピース数 -----------------
			if (stageSTG.PieceLimit == 0 || stageSTG.PieceLimit == -2) PieceLimit = 6;
			else PieceLimit = stageSTG.PieceLimit;
			//ダイナマックスカウント数------------------
			dynaCount = stageSTG.DynaCount;
			if (dynaCount == -2) dynaCount = 0;

			//ギミック説明
			gimTutorial.Clear ();
			// The list is cleared first, so tutorial entries from a previous stage do not carry
			// over.
			for(int j = 0; j < stageSTG.GimmickTutorialLength; j++){
				gimTutorial.Add(stageSTG.GimmickTutorial(j));
			}
			//ステージタイプ move time evi

			moveCount = stageSTG.MoveCount;
			// A positive move count makes a move stage. Otherwise the stage is timed and timeSpeed
			// is set. A timed stage with no positive target score and no targets becomes an evi
			// stage with the evi clear type.
			if(moveCount > 0){
				timeSpeed = false;
				CurStageType = StageType.move;

			}else{
				timeSpeed = true;
				timeCount = stageSTG.TimeCount;
				CurStageType = StageType.time;
				if(stageSTG.TargetScore <= 0 && stageSTG.TargetLength <= 0){
					CurStageType = StageType.evi;
					CurClearType = ClearType.evi;
				}
			}





		   	//スターレートクリア --------------------------
		    for(int i = 0; i < 3; i++){
		        // Reads exactly three star thresholds and exp rates into the fixed three-element
		        // arrays.
		        starScore[i] = stageSTG.StarScore(i);
		        expRate[i] = stageSTG.ExpRate(i);
		    }


			//会話ファイル  ---------------------------
			if(SceneDataManager.Instance.PlayerData.isTutorial == 5)
			{
				// A tutorial value of 5 uses the stage's own dialogue files. Any other value uses
				// the fixed tutorial dialogue names.
				dialogueFileA = SceneDataManager.Instance.StageData.dialogueFileA;
				dialogueFileB = SceneDataManager.Instance.StageData.dialogueFileB;
			}
			else
			{
				dialogueFileA = "tutorial1";
				dialogueFileB = "tutorial2";
			}
		
		
		
			//ターゲット情報
			targetCnt = stageSTG.TargetLength;
			// Every target sets the clear type to target, so one target is enough unless a
			// positive target score overrides it below.
			targets = new target[(int)targetCnt];
			for (int i = 0; i < targetCnt; i++){
				TorretroStageData._target target_one = stageSTG.Target(i).Value;
				targets[i].id = target_one.Id;
				targets[i].state = target_one.State;
				targets[i].type = target_one.Type;

				Debug.Log("Target Count :" + target_one.Count);
				targets[i].count = target_one.Count;
	              	CurClearType = ClearType.target;
			}


            //スコアタ
        	if (stageSTG.TargetScore > 0){
				// A positive target score wins over targets and takes the score clear type.
				TargetScore = (int)stageSTG.TargetScore;
				CurClearType = ClearType.score;
			}

    	   //ピースドロップ設定
			dropCnt = stageSTG.PieceDropLength;
			drops = new pieceDrop[dropCnt];
			for (int i = 0; i < dropCnt; i++){
				TorretroStageData._pieceDropOne drop_one = stageSTG.PieceDrop(i).Value;
				drops[i].id = drop_one.Id;
				drops[i].state = drop_one.State;
				drops[i].type = drop_one.Type;
				drops[i].probability = drop_one.Probability;
				// Each drop's particles and audio clips are loaded through PieceManager.action
				// here, while the stage is set up.
				PieceDataManager.PieceDataStruct dummy = PieceDataManager.GetPieceData(drops[i].id);
				for (int kk = 0; kk < dummy.Particle.Length; kk++)
				{
					PieceManager.action.LoadParticle(dummy.Particle[kk]);
				}
				for(int jj = 0; jj < dummy.Clip.Length; jj++)
				{
					PieceManager.action.GetPieceAudio(dummy.Clip[jj]);
				}
			}

        	//マップの設定
			pieceMap = new TorretroStageData._pieceMapOne[stageSTG.PieceMapLength];
			// Copies each map entry into the array served by PieceMap.
			for(int i = 0; i < stageSTG.PieceMapLength; i++){
				pieceMap[i] = stageSTG.PieceMap (i).Value;
			}

            //天気情報
			TorretroStageData._tenkiOne[] tenki_one = new TorretroStageData._tenkiOne[stageSTG.TenkisLength];
			// Both arrays are sized to the full weather count, but entry 0 supplies only the
			// change probability. Index 0 of both arrays therefore stays 0, and the real weathers
			// start at index 1.
			PieceManager.action.availableTenki = new int[stageSTG.TenkisLength];
			PieceManager.action.tenkiProbability = new int[stageSTG.TenkisLength];
			for(int i = 0; i < stageSTG.TenkisLength; i++){
				tenki_one[i] = stageSTG.Tenkis (i).Value;
				if(i == 0) PieceManager.action.changeTenkiProb = tenki_one[i].Probability;
				else{
					PieceManager.action.availableTenki[i] = tenki_one[i].Id;
					PieceManager.action.tenkiProbability[i] = tenki_one[i].Probability;
				}
			}
			// Allocates four default slots that SubSkillInit, DeleteIcon and the turn changers
			// index directly.
			subskills = new subSkill[4];
		}

		public static void DropFrequency(float num,PieceManager.PieceType type)
		{
			// Dictionary is a reference type, so writing through this local changes
			// PieceManager.dropPiece itself.
			Dictionary<int,int> dropPieceDummy = PieceManager.dropPiece;
			// Keys are the type value plus one, and a missing key does nothing. The result is
			// truncated, so a factor of 1.5 on a rate of 3 gives 4.
			if(dropPieceDummy.ContainsKey((int)type + 1))
			dropPieceDummy[(int)type +1] = (int)(num * dropPieceDummy[(int)type + 1]);
		}





		//Skill---------------------

		public struct subSkill
		{
			public bool isLeader;
			public string charaname;
			public string systemName;
			public int recastTurn;
			public int restTurn;

			public string subSkillName;
			public int efValue;
			public Aff aff;
            public string waveFile;
		}

		private static subSkill[] subskills = null;
		public static subSkill[] SubSkill { get { return subskills; } }

		public static void SubSkillInit( PartyInfo party, DataManager.CardDataManager cardData, bool isDebug )
		{
			// Writes one slot per party member, so the party must have at most the four members
			// InitSTG allocated.
			if(party == null) return;
			
			for ( int i = 0; i < party.member.Length; i++ )
			{
				DataManager.Card card = cardData.GetCard(party.member[i].uuid);
				
				subskills[i].isLeader = ( party.member[i].isLeader == 1 ) ? true : false;
				subskills[i].charaname = card.SystemName;
				// In debug mode, recast and rest turns become 2i+1, giving slots the values 1, 3,
				// 5 and 7.
				subskills[i].recastTurn = !isDebug ? card.SubSkill.Recast : ( i * 2 ) + 1;
				subskills[i].restTurn = !isDebug ? card.SubSkill.Recast : ( i * 2 ) + 1;
				
				subskills[i].subSkillName = card.SubSkill.Name;
				subskills[i].systemName = card.SubSkill.Effect;
				subskills[i].efValue = card.SubSkill.Value;
				subskills[i].aff = (StageManager.Aff)card.affiliation;
				
				if ( subskills[i].isLeader && card.LeaderSkill != null )
				{
					// Only a leader with a leader skill sets the name. Debug mode takes it from
					// the stage data instead of the card.
					leaderSkillName = !isDebug ? card.LeaderSkill.Name : SceneDataManager.Instance.StageData.leaderskill;
				}
			}
		}
		
		public static void SubSkillInit( JSONNode partyData )
		{
			if(partyData == null) return;
			
			// Always reads four entries. Slot 0 is the leader, and every slot starts with one turn
			// of recast.
			for ( int i = 0; i < 4; i++ )
			{
				subskills[i].isLeader = ( i == 0 ) ? true : false;
				subskills[i].charaname = partyData[i]["systemName"];
				subskills[i].recastTurn = 1;
				subskills[i].restTurn = 1;
				
				subskills[i].subSkillName = partyData[i]["subSkill"]["name"];
				subskills[i].systemName = partyData[i]["subSkill"]["effect"];
				subskills[i].efValue = partyData[i]["subSkill"]["value"].AsInt;
				subskills[i].aff = (StageManager.Aff)partyData[i]["affiliation"].AsInt;
				
				if ( subskills[i].isLeader && partyData[i]["leaderSkill"]["name"] != null )
				{
					leaderSkillName = partyData[i]["leaderSkill"]["name"];
				}
			}
		}

		public static void DeleteIcon()
		{
			for (int i = 0; i < 4; i++)
			{
				// Unloads the asset bundle entry named by each slot's systemName, which holds the
				// sub-skill effect string.
				LoadAsset.AssetBundleFile.Unload (subskills[i].systemName, false);
			}
		}
		///<summary>
		/// サブスキルターン数を操作します。
		/// </summary>
		public static void SubSkill_TurnChanger(int val)
		{
			// Adds val to all four rest turns without clamping, then redraws each slot.
			for (int i = 0; i < 4; i++ )
			{
				subskills[i].restTurn += val;
				SkillManager.skillMana.TestRenderSkill(i);
			}
		}

		
		public static void SubSkill_TurnChanger(int n, int val)
		{
			// An out-of-range index falls back to slot 0. The result is clamped at zero, so a rest
			// of 2 with val -5 becomes 0.
			if (n < 0 || n >= 4) n = 0;

			if( subskills[n].restTurn + val < 0 )
				subskills[n].restTurn = 0;
			else
				subskills[n].restTurn += val;

			SkillManager.skillMana.TestRenderSkill(n);
		}

		public static void SubSkill_LeaderTurnChanger(int val)
		{
			// Changes only slot 0, with no clamping and no redraw.
			subskills[0].restTurn += val;
		}
	}
}
