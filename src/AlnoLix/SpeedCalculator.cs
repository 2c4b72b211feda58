/*
 * Times a span of code between a Start call and a Stop call with one shared Stopwatch, then logs
 * the process name and elapsed time to the Unity console. Both calls return at once outside debug
 * builds. Only one measurement can run at a time.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace AlnoLix
{
	/// <summary>
	/// 指定した範囲の処理スピードを計測するクラス
	/// ex) Start()~FixedUpdate()の速度を調べたい時
	/// のように指定できるので、計測したい処理の頭とお尻に記述しよう
	/// スタート、終わり　を組み合わせて使わないと正常に動作しません
	/// </summary>
	public static class SpeedCalculator
	{
		//スタート関数を呼んでいないのに呼ばれたときのメッセージ
		private const string ERROR_MSG1 =
			"<color=\"yellow\">スタートされていません</color>";

		//長さに不備があるときのメッセージ
		private const string ERROR_MSG2 =
			"<color=\"red\">ストップされていない処理があります</color>";

		//計測に使用する時計
		private static Stopwatch sw;
		//処理名文字列
		private static string processName = string.Empty;

		/// <summary>
		/// 計測を開始する関数
		/// </summary>
		/// <param name="_name">処理名</param>
		public static void Start(string _name = null)
		{
			if (!Debug.isDebugBuild) return;

			//前回の計測が終わっていなかった場合、停止
			if (sw != null)
			{
				Debug.Log(ERROR_MSG2);
				// Starting again before stopping ends the earlier measurement through Stop, which
				// logs its time, before the new stopwatch is created.
				Stop();
			}

			sw = new Stopwatch();
			sw.Start();

			//処理名セット
			processName = _name;
		}

		/// <summary>
		/// 計測を止め、時刻と処理名を出力する関数
		/// </summary>
		public static void Stop()
		{
			if (!Debug.isDebugBuild) return;

			if (sw != null)
			{
				sw.Stop();
				//コンソールに経過時間を出力
				UnityEngine.Debug.Log("<color=\"yellow\">" + processName +
					": Time" + sw.Elapsed + "</color>");

				//初期化
				sw = null;
				// Clearing the stopwatch is what lets a later Stop without a Start be detected and
				// logged as an error.
				processName = string.Empty;
			}
			else
			{
				Debug.Log(ERROR_MSG1);
			}
		}
	}
}
