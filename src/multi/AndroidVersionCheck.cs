/*
 * Gives Unity's Application.version, the project's version string, on any platform.
 */
using UnityEngine;

namespace multi
{
	public static class AndroidVersionCheck {

		/// <summary>
		/// AndroidのversionName(アプリのバージョン)を取得する
		/// </summary>
		public static string GetAppVersionName_Android()
		{
			return Application.version;
		}
	}
}
