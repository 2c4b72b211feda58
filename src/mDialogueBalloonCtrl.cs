/*
 * Drives speech balloons from a pool of copies of a hidden template. Initialize makes ParamNum
 * copies under this transform and resets the index. DONext either clears every balloon for a
 * "clear" command, or picks a sprite from the type, side and talker, starts the next balloon with
 * it and then moves every balloon. FinishProcess clears all balloons and waits 1.5 s in a
 * coroutine before it clears isFinish and inProcess.
 */
using UnityEngine;
using System.Collections.Generic;
using Dialogue;

// 吹き出しのクラス
public class mDialogueBalloonCtrl : mDialogueObjCtrl
{
	/// <summary>
	/// Type names are compared after ToLower, so "Loud" and "LOUD" both match.
	/// </summary>
	private const string BALLOONTYPE_NORMAL = "normal";
	private const string BALLOONTYPE_LOUD = "loud";
	private const string BALLOONTYPE_FURUE = "furue";
	private const string BALLOONTYPE_KOKORO = "kokoro";
	private const string BALLOONTYPE_KIKAI = "kikai";
	private const string BALLOONTYPE_OTHER = "other";

	/// <summary>
	/// Side markers are compared exactly, with no case change.
	/// </summary>
	private const string BALLOONPOS_LEFT = "左";
	private const string BALLOONPOS_RIGHT = "右";

	private const string BALLOONANIM_CLEAR = "clear";
	private const string BALLOONANIM_SHAKE = "shake";	
	public mDialogueBalloonObj BalloonObj;					// 吹き出しの子クラスのプレハブ
	[Header("吹き出し画像")]
	public Sprite[] BalloonImgs;							// 画像、ImageのSprite代入用

	// インデックス
	private int balloonIdx = 0;
	// Balloonオブジェクトを随時入れ込むためのリスト
	private List<mDialogueBalloonObj> balloonObjList = null;
	// 親要素
	private Transform balloonTrans = null;

	// ------------------------------------------------------------------
	//	初期化
	// ------------------------------------------------------------------
	public override void Initialize()
	{
		base.Initialize ();

		// 親要素
		balloonTrans = gameObject.transform;

		// ひな形は非表示に
		BalloonObj.gameObject.SetActive (false);			
		int num = ParamNum;

		// Balloonオブジェクトを作成してリストへ保存する ひな形 (BalloonObj) のコピー
		balloonObjList = new List<mDialogueBalloonObj> ();
		for (int i = 0; i < num; i++) {
			mDialogueBalloonObj sor = Instantiate (BalloonObj) as mDialogueBalloonObj;
			// Passing false keeps the copy's local position, rotation and scale.
			sor.transform.SetParent (balloonTrans, false);
			sor.Initialize ();
			balloonObjList.Add (sor);
		}
		balloonIdx = 0;
	}

	// ------------------------------------------------------------------
	//	吹き出し1つ1つの処理（ストーリーサブローチンから呼ばれる）
	//		処理の流れ：　テキストの最初の指定 ＞＞ テキストの移動 ＞＞ 幾つかのテキストのウェイト指定
	//					＞＞ テキストのフェードアウト ＞＞ テキストオブジェクトを初期値に戻す
	// ------------------------------------------------------------------
	public override void DONext(mainStory.Param mainStParam)
	{
		int num;

		// 吹き出しの背景を全消去
		if (mainStParam.animation.ToLower().Equals(BALLOONANIM_CLEAR))
		{
			for (num = 0; num < balloonObjList.Count; num++)
			{
				balloonObjList[num].BalloonClearProcess();
			}
		}
		else
		{
			int imgIdx = BalloonIdx(mainStParam.templateName, BalloonPosIdx(mainStParam.position), mainStParam.talker);
			// The new balloon is set up first, so the move loop below moves it together with the
			// older ones.
			balloonObjList[balloonIdx].BalloonFirstProcess(BalloonImgs[imgIdx], mainStParam);
			// オブジェクトを移動
			for (num = 0; num < balloonObjList.Count; num++)
			{
				balloonObjList[num].BalloonMoveProcess();
			}

			// 次回使用するオブジェクトのインデックスを加算
			balloonIdx++;
		}


	}

	// ------------------------------------------------------------------
	//	吹き出しの終了時の処理
	// ------------------------------------------------------------------
	public override void FinishProcess(bool isPuzzle)
	{
		// isFinish stays true for the whole 1.5 s wait in FinishProcessCo.
		isFinish = true;		// コマンド終了
		StartCoroutine(FinishProcessCo());
	}

	/// <summary>
	/// Finish process co.
	/// </summary>
	private System.Collections.IEnumerator FinishProcessCo()
	{
		for (int num = 0; num < balloonObjList.Count; num++)
		{
			balloonObjList[num].BalloonClearProcess();
		}
		// This gives the clear animations time to play before the flags drop.
		yield return new WaitForSeconds(1.5f);

		// ストーリーを非表示に（スキップ時を考慮して遅延で消す処理を改めて。。）
		isFinish = false;		// call mDialogueManager's FinishStory()
		inProcess = false;
	}

	// ------------------------------------------------------------------
	//	使い所がなさそうな始末メソッド
	// ------------------------------------------------------------------
	public override void Destroy()
	{
		BalloonObj = null;
		for (int i = 0; i < BalloonImgs.Length; i++)
		{
			BalloonImgs[i] = null;
		}
		balloonObjList.Clear();
		balloonObjList = null;
		balloonTrans = null;
		manager = null;
	}

	// ------------------------------------------------------------------
	//	各メソッド
	// ------------------------------------------------------------------
	/// <summary>
	/// 吹き出しの指定から表示用スプライトのインデックスを取得する
	/// </summary>
	/// <returns>The index.</returns>
	/// <param name="type">Type.</param>
	/// <param name="pos">左右どちらか</param>
	/// <param name="talker">エキストラキャラが喋っているか</param>
	private int BalloonIdx(string type, int pos, string talker)
	{
		// An unknown type matches no case and keeps 0, the normal sprite.
		int n = 0;

		switch (type.ToLower()) 
		{
		case BALLOONTYPE_NORMAL: n = 0; break; 
		case BALLOONTYPE_LOUD: n = 1; break; 
		case BALLOONTYPE_FURUE: n = 2; break; 
		case BALLOONTYPE_KOKORO: n = 3; break; 
		case BALLOONTYPE_KIKAI: n = 4; break; 

		case BALLOONTYPE_OTHER: return 15;																// その他吹き出しはアニメーションが異なるため別処理
		}

		// Worked values: "loud" on the right gives 6 whatever the talker; "loud" on the left gives
		// 11 with an empty talker and 1 with a named one.
		if (pos == 1) return n + 5;																				// 右吹き出しのスプライト番号は 左吹き出しに5足したものを使用している
		else return n + (string.IsNullOrEmpty (talker) ? 10 : 0);												// データテーブルのストーリースプレッドシート参照（黒色／黄色）
	}

	private int BalloonPosIdx(string pos)
	{
		// The right-side marker gives 1 and any other value gives 0, and BalloonIdx treats 1 as
		// right.
		return pos.Equals(BALLOONPOS_RIGHT) ? 1 : 0;
	}
}
