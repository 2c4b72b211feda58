/*
 * Saves and restores an in-progress puzzle stage as a fixed-layout binary file in the temporary
 * cache folder. SaveData gathers moves, score, targets, party skill turns, the 81 board cells and
 * fixed gimmick HP into a _torretroSaveData, and the Marshal class turns that struct into raw
 * bytes. LoadData reads the bytes back through readStageData, which accepts them only if a
 * recomputed checksum matches the stored checker, and then sets aru. SetDataToGame then pushes
 * saveData into the game managers. The noFukki flag, refreshed in LoadData, turns saving off and
 * makes loading delete the file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using multi;
using GameScene.Manager;
using GameScene.Object;
using UnityEngine.SceneManagement;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;

public class TorretroSaveDataSchema : MonoBehaviour {
    //セーブデータ
    public static TorretroSaveDataSchema instance;
    /// <summary>
    /// Holds one clear target as an id and a count; SaveData fills unused slots with -1, -1.
    /// </summary>
    [System.Serializable]
    public struct _target{
		int count ;
		int id;
        public _target(int i, int c){
			id = i;
			count = c;
		}
		public int Count{
			get{return count;}
		}
		public int Id{
			get{return id;}
		}
	}
	[System.Serializable]
	public struct _piece{
		int id;
		int hp;
		int spriteCount;
		PieceManager.PieceState state;
		/// <summary>
		/// Marshalling copies exactly five ints here, which is the length of SaveData's new int[5]
		/// default for empty cells.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
		int[] sozai;
		int acquisition ;
		public _piece(int i, int h, int s, PieceManager.PieceState st, int[] so, int aq){
			id =i;
			hp = h;
			spriteCount = s;
			state = st;
			sozai =so;
			acquisition = aq;
		}
		public int Hp{
			get{return hp;}
		}
		public int Id{
			get{return id;}
		}
		public int SpriteCount{
			get{return spriteCount;}
		}
		public PieceManager.PieceState State{
			get{return state;}
		}
		public int[] Sozai{
			get{return sozai;}
		}
		public int Acquisition{
			get{return acquisition;}
		}
	}
	/// <summary>
	/// Field order and the SizeConst counts fix the byte layout, so changing either makes files
	/// written earlier unreadable as saved.
	/// </summary>
	[System.Serializable]
	public struct _torretroSaveData{
		public int stageId; //ステージ名
		int mapId;
		int moveCount;
		int score;
		int eviCount;
		bool leaderSkill;
		int constHeart;
		int isRestart;
		int stageNo;
		int continueCrystal;
		int continueMove ;
		int targetSize ;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		_target[] targets ; //取得かずなど
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
		int[] partyCount ; //パーティ状況
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 81)]
		_piece[] pieces; //ピース状況

		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 81)]
		int[] fixHp; //固定ピースのHP
		
		//情報整合性チェック
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		int[] checker;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        Vector3[] swapPiece;//交換ピースの位置(ゴンベエが技使わないので)

		public _torretroSaveData(int si,int mi,int mc,int sc,int ec,int tc,_target[] ts,int[]pc, _piece[] ps,Vector3[] sp,int[] fx){
			stageId = si;
			mapId = mi;
			moveCount = mc;
			score = sc;
			eviCount = ec;
			targets = ts;
			partyCount = pc;
			pieces = ps;
			targetSize = tc;
			swapPiece = sp;
			fixHp = fx;
			// The constructor reads TorretroSaveDataSchema.instance, so Awake must already have
			// run. It takes five stage values from SceneDataManager rather than from its
			// parameters.
			leaderSkill = instance.leadSkillActivated;
			constHeart = SceneDataManager.Instance.StageData.ConstHeart;
			isRestart = SceneDataManager.Instance.StageData.isRestart;
			stageNo = SceneDataManager.Instance.StageData.stageNo;
			continueCrystal = SceneDataManager.Instance.StageData.ContinueCrystal;
			continueMove = SceneDataManager.Instance.StageData.ContinueMove;
			// Every field must be assigned before a struct constructor may call an instance method
			// such as countValue.
			checker = new int[8];
			checker = countValue();
		}
		public int StageId{
			get{return stageId;}
		}
		public int MapId{
			get{return mapId;}
		}
		public int MoveCount{
			get{return moveCount;}
		}
		public int Score{
			get{return score;}
		}
		public int EviCount{
			get{return eviCount;}
		}
		public int TargetSize {
			get{return targetSize;}
		}
		public _target[] Targets{
			get{return targets;}
		}
		public int[] PartyCount{
			get{return partyCount;}
		}
		public _piece[] Pieces{
			get{return pieces;}
		}
		public Vector3[] SwapPiece{
			get{return swapPiece;}
		}
		public bool LeaderSkill{
			get{return leaderSkill;}
		}
		public int ConstHeart{
			get{return constHeart;}
		}
		public int IsRestart{
			get{return isRestart;}
		}
		public int StageNo{
			get{return stageNo;}
		}

		public int ContinueCrystal{
			get{return continueCrystal;}
		}
		public int ContinueMove{
			get{return continueMove;}
		}
		public int [] FixHp{
			get{return fixHp;}
		}
		
		//データ整合性
		private int[] countValue(){
			int[] aru = new int[8];
			
			// stageNo, continueCrystal and leaderSkill do not enter the checksum, so changing them
			// in a file still passes isSafe.
			long mcBig = moveCount + score + eviCount + stageId + targetSize + mapId + constHeart + continueMove + isRestart;
			long tcBig = 0;
			long pcBig = 0;
			long psBig = 0;
			// targetSize must be at most 3, the length of targets.
			for (int i = 0; i < targetSize; i++) {
				tcBig += (long)targets [i].Count * targets[i].Id ;
			}
			for (int i = 0; i < 4 ; i++) {
				pcBig += partyCount [i];
			}

			// All 81 cells count; an empty cell saved with id -1 and hp -1 adds -1 times its
			// sprite index, minus 1.
			for (int i = 0; i < 81; i++) {
				psBig += pieces [i].Hp * pieces[i].SpriteCount + pieces[i].Id ;
			}
			// A zero party total is used as 1, so keta then loses 1 instead of 0.
			if (pcBig == 0) {
				pcBig = 1;
			}
			long keta = psBig + ( ( tcBig * tcBig * mcBig ) - ( pcBig * pcBig ) );
			long ketaBuff = keta;
			//チェッカー初期化

			for (int i = 0; i < 8; i++) {
				aru[i] = 0;
			}
			// Splits keta into base-255 digits, adding each digit plus 7 - i to slot i and to slot
			// (i + 5) % 8. Once the remainder is under 255 (or negative), it is used whole and
			// then zeroed. For keta = 100 the result is 111, 9, 7, 5, 3, 109, 7, 5.
			for (int i = 0; i < 8; i++) {
				long ketaChecker = ketaBuff % 255;
				if (ketaBuff < 255) {
					aru [i] += (int)(ketaBuff + 7 - i);
					aru [(i + 5) % 8] += (int)(ketaBuff + 7 - i);
					ketaBuff = 0;
				} else {
					aru [i] += ( int ) ( ketaChecker + 7 - i );
					// Here the second slot is overwritten rather than added to, so a later write
					// replaces it.
					aru [(i + 5) % 8] = ( int ) ( ketaChecker + 7 - i) ;
				}
				ketaBuff = ketaBuff / 255;
			}

			return aru;
		}

		/// <summary>
		/// Recomputes the checksum from the loaded fields; any of the eight values differing gives
		/// false.
		/// </summary>
		public bool isSafe(){
			int[] checkerBuff = new int[8];
			checkerBuff = countValue ();

			for (int i = 0; i < 8; i++) {
				if (checkerBuff [i] != checker [i]) {
					return false;
				}
			}
			return true;
		}
   	 }

	/// <summary>
	/// Must run before any _torretroSaveData is constructed, because the constructor reads
	/// instance.
	/// </summary>
	void Awake(){
        instance = this;
    }

    //readしたデータがsaveDataに代入される--------
	//出力される
	public _torretroSaveData saveData;
	/// <summary>
	/// True only after readStageData has accepted a file whose checksum matched.
	/// </summary>
	public bool aru=false;
	public bool leadSkillActivated;
	/// <summary>
	/// True from the start of SetDataToGame until 0.2 seconds after it ends.
	/// </summary>
	public bool setNotOver;
	/// <summary>
	/// Set by CheckFilePieceInfo; while true, saving is skipped and CheckFile reports no file.
	/// </summary>
	public bool noFukki;

	//セーブデータをバイナリファイルにする(´・ω・`)
	static void saveStageData( _torretroSaveData ins){
		// The struct is copied through an unmanaged buffer of its marshalled size, and the buffer
		// is freed once the bytes are out.
		int size = Marshal.SizeOf (ins);
		byte[] data = new byte[size];

		IntPtr buff = Marshal.AllocHGlobal(size);
		Marshal.StructureToPtr(ins, buff, false);
		Marshal.Copy(buff, data, 0, size);
		Marshal.FreeHGlobal(buff);
		//データ書き込み
		string filePath = Application.temporaryCachePath + "/test.csda" ;
		Debug.LogError(filePath);
		// Overwrites any earlier save at the single path that every method here and
		// DeleteFukkiData use.
		File.WriteAllBytes (filePath, data);
	}

	//バイナリファイルをセーブデータにする(´・ω・`)
	public void readStageData(byte[] ins){
		saveData = new _torretroSaveData();
		int size = Marshal.SizeOf (saveData);
		//バッファが「_torretroSaveData」より小さかったらやめる
		if (size > ins.Length) {
			// On this return aru keeps its earlier value and saveData stays an empty struct.
			Debug.LogError ("Size error");
			return;
		}
		IntPtr buff = Marshal.AllocHGlobal(size);
		// Only the first size bytes are read, so a longer file is accepted and its extra bytes are
		// ignored.
		Marshal.Copy(ins, 0, buff, size);
		saveData = (_torretroSaveData)Marshal.PtrToStructure(buff, saveData.GetType());
		Marshal.FreeHGlobal(buff);
		Debug.LogError(" ddd+d+d++d+d+d+ " +  saveData.isSafe());
		// A file that fails the checksum is deleted so it is not offered again.
		if (!saveData.isSafe ()) {
			DeleteData ();
			aru = false;
			return;
		}
		aru=true;
	}

	//データロード
	public void LoadData(){
		// noFukki must be refreshed before the file is read or deleted.
		CheckFilePieceInfo();
		if(noFukki){
			DeleteData();
			return;
		}
		string filePath = Application.temporaryCachePath + "/test.csda";
		if (File.Exists (filePath)) {
			byte[] buff = File.ReadAllBytes (filePath);
			readStageData (buff);
		}
    }

	void CheckFilePieceInfo()
	{
		// With no piece data loaded, restoring is allowed.
		if(PieceDataManager.read == null)
		{
			noFukki = false;
			return;
		}
		//一部ピースを持ってなかったら無効
		if( PieceDataManager.GetPieceData(372).Acquition == 0)
		{
			noFukki = true;
		}else{
			noFukki = false;
		}
	}

	//ファイルあるか確認
	public bool CheckFile(){
		// Uses noFukki from the latest LoadData call; before any call it is false.
		if(noFukki){
			return false;
		}
		string filePath = Application.temporaryCachePath + "/test.csda";
		if (File.Exists (filePath)) {
			return true;
		} else {
			return false;
		}
	}
	//セーブデータを初期化(´・ω・`)
	public void DeleteData(){
        Debug.LogError("DeleteData");
		string filePath = Application.temporaryCachePath + "/test.csda";
		if (File.Exists (filePath)) {
			//データ消去
			File.Delete (filePath);
			RefreshEditorProjectWindow();

			Debug.LogError("DeleteData - Success");
		}
	}

	private void RefreshEditorProjectWindow()
	{
	}
	//セーブデータを作成(´・ω・`)
	public void SaveData(){
		// No file is written while noFukki is set.
		if(noFukki){
			return;
		}
		int stNum = GameManager.action.stageData.stageID;
		// In debug mode the debug stage number replaces the real stage ID in the save.
		if(SceneDataManager.Instance.StageData.isDebug ){
			stNum = SceneDataManager.Instance.StageData.DebugStageNum;
		}
		int mpNum = GameManager.action.stageData.MapId;
		int moCount = GameManager.action.MoveCount;
		int puSco = GameManager.action.PuzzleScore ;
		int eviCou = GameManager.action.EviCount;
		_target[] tgeh = new _target[3];
		tgeh [0] = new _target (-1,-1);
		tgeh [1] = new _target (-1,-1);
		tgeh [2] = new _target (-1,-1);
		// tagetSize stays 0 unless the clear type is PIECE, so other stages save no targets.
		int tagetSize = 0;
		//セーブデータの目標取得を取得する処理
		if(GameManager.action._clearType == GameManager.ClearType.PIECE)
		{
			// TargetScores may hold at most 3 entries, the length of tgeh.
			tagetSize =  GameManager.action.TargetScores.Length ;
			for(int i = 0 ; i < tagetSize; i++)
			{
				//ターゲットの数だけ格納する
				GameManager.TargetScore target = GameManager.action.TargetScores[ i ];
				int tar = target.targetID ;
				int dis = target.disappearVal;
				tgeh[ i ] = new _target( tar , dis ) ;
			}
		}
		int[] paCou = new int[4];
		//パーティーの残りターンを格納する処理
		for(int i = 0 ; i < 4 ; i++)
		{
			// restTurn is stored as is; SetDataToGame adds 1 back when the value is 0 or more.
			paCou[i] = StageManager.SubSkill [i].restTurn ;
		}
		_piece[] pie = new _piece[81];
		int[] fixHp = new int[81] ;
		//ピースの情報を格納する処理
		for(int i = 0 ; i < 81 ; i++)
		{
			// Default values for an empty cell: id -1, hp -1, sprite 0, normal state, five zero
			// sozai and acquisition 0.
			int pid = -1 ;
			int php = -1;
			int pc = 0;
			int[] psz = new int[5] ;
			PieceManager.PieceState pst = PieceManager.PieceState.normal ;
			int pac = 0;
			Piece _buff = PieceManager.PieceMap[i];
			if ( _buff )
			{
				pid = _buff.id;
				php = _buff.hp;
				pst = _buff.state;
				psz = _buff.theOne.sozai;
				pac = _buff.acquisition;
				// pc becomes the index of the sprite currently rendered, and stays 0 if none
				// match.
				for (int j = 0; j < _buff.mySprites.Length; j++) {
					if (_buff.render.sprite == _buff.mySprites [j]) {
						pc = j;
						break;
					}
				}
			}

			if(_buff != null)
			{
				pie[i] = new _piece( pid , php , pc , pst,psz , pac) ;
			}else{
				pie[i] = new _piece( pid , php , pc , pst,psz , 0) ;
			}
			FixGimmick _wall = GimmickManager.fixGimmicks [i];
			if ( _wall ) {
				fixHp[i] = _wall.hp;
			}else {
				// -1 marks a cell without a fixed gimmick.
				fixHp[i] = -1;
			}
		}
		// (-2, -2) marks a missing swap piece.
		Vector3[] swa = new Vector3[]{new Vector3(-2,-2),new Vector3(-2,-2)};
		if(PieceManager.action.ugokuPiece[0])
		{
			swa[0] = PieceManager.action.ugokuPiece[0].LastPos;
		}
		if(PieceManager.action.ugokuPiece[1])
		{
			swa[1] = PieceManager.action.ugokuPiece[1].LastPos;
		}
		// The constructor computes the checker from these values before they are written.
		_torretroSaveData ins = new _torretroSaveData(stNum , mpNum , moCount , puSco , eviCou , tagetSize, tgeh , paCou ,pie , swa , fixHp);
		saveStageData (ins);

    }
    
    //データから値を参照してゲームの見た目に反映
    public void SetDataToGame(){
		setNotOver = true;
		SceneDataManager.Instance.StageData.MapId = saveData.MapId;
		SceneDataManager.Instance.StageData.stageID = saveData.StageId;
		// MoveCount becomes the saved value minus the current one; saved 12 with current 3 gives
		// 9.
		GameManager.action.MoveCount = saveData.MoveCount - GameManager.action.MoveCount ;
		GameManager.action.PuzzleScore = saveData.Score ;
		GameManager.action.EviCount = saveData.EviCount ;
		leadSkillActivated = saveData.LeaderSkill;
		for(int i = 0 ; i < 81 ; i++)
		{
			//ピース取得
			Piece _buff = PieceManager.PieceMap[i];
			_piece pie = saveData.Pieces [i];
			//ピースセット(アイディ,hp,見た目,状態,作親子,取得数)
			if ( _buff ) {
				_buff.SetData (pie.Id, pie.Hp, pie.SpriteCount, pie.State, pie.Sozai, pie.Acquisition);
			}
			//ピースがない場合作成
			if (_buff == null && pie.Id > 0 ) {
				Piece _pieceNew =  PieceManager.action.PieceInstantiate(i / 9, i % 9, null, 1 );
				_pieceNew.SetData (pie.Id, pie.Hp, pie.SpriteCount, pie.State, pie.Sozai, pie.Acquisition);
			}
			//固定ピースがある場合内容の再現
			FixGimmick _fixGimmick = GimmickManager.fixGimmicks [i];
			// Gimmicks in the none state are skipped.
			if ( _fixGimmick && ( _fixGimmick.state != GimmickManager.FixGimmickState.none ) ){
				// Saved HP of 0 or less, including the -1 marker, removes the gimmick.
				if (saveData.FixHp [i] <= 0) {
					_fixGimmick.Delete ();
				} else if (_fixGimmick.hp > saveData.FixHp [i]) {
					Debug.LogWarning ("hhhhh" + _fixGimmick.hp);
					//ダメージ振り
					int damageVal = _fixGimmick.hp - saveData.FixHp [i];
					// PowerDamage is called once per lost point; current HP 5 with saved HP 2
					// gives 3 calls.
					for (int byo = 0; byo < damageVal; byo++) {
						//壊れる演出込みで減らす
						_fixGimmick.PowerDamage ();
					}
					Debug.LogWarning ("hhhhh 2" + _fixGimmick.hp);
				}
			}
		}
		////残りターン数はすべてのピースを出来た後な
		for(int i = 0 ; i < 4 ; i++)
		{
			//残りターンが初期値ではない場合ターンを設定する
			if(saveData.PartyCount [ i ] >= 0)
				StageManager.SubSkill[i].restTurn = saveData.PartyCount [ i ] + 1 ;
			else{//そうじゃない場合0
				// A negative saved turn shows 0 on the icon and stores -1.
				SkillManager.skillMana.IconNumss[i].text = 0.ToString();
				StageManager.SubSkill[i].restTurn = -1 ;
			}
		}
		// Called only after all four turns are assigned.
		SkillManager.skillMana.SetSubSkillTurn(false) ;//サブスキ、最大値に整える
		//データ受けたら元に戻す
		for(int i = 0 ; i < 81 ; i ++){
			Piece _buff = PieceManager.PieceMap[i];
			if ( _buff ) {
				// Runs only after every cell has received its data.
				_buff.EndSetFukki();
			}
		}

		if(GameManager.action._clearType == GameManager.ClearType.PIECE)
		{
			for(int i = 0 ; i < GameManager.action.TargetScores.Length; i++)
			{
				//ターゲットの数だけ格納する
				GameManager.TargetScore target = GameManager.action.TargetScores[ i ];
				// Sets the value one above the saved count and then calls SubstructVal(1). This
				// reads saveData.Targets[i], so TargetScores must have at most 3 entries.
				target.disappearVal = saveData.Targets[i].Count + 1;
				target.SubstructVal(1);
			}
		}
		// Clear judgement runs only after pieces, turns and targets are all restored.
		GameManager.action.ClearJudgement();
		StartCoroutine(WaitSetOver());
    }
	IEnumerator WaitSetOver(){
		// After this delay setNotOver is cleared.
		yield return new WaitForSeconds (0.2f);
		setNotOver = false;
	}
}
