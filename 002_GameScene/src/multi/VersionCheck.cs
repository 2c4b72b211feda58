using torretroLib;
using UnityEngine;

namespace multi
{
	public class VersionCheck {

		/// <summary>
		/// AnroidのVersionを取得する
		/// </summary>
		/// <returns>The app version.</returns>
		public static string GetAppVersion()
		{	
			string currentVersionName = SceneDataManager.Instance.GameData.DebugAppVersion;
			
			// Release builds read the Android version name. Debug builds use the configured
			// DebugAppVersion.
			if (!Debug.isDebugBuild)
			{
				currentVersionName =  AndroidVersionCheck.GetAppVersionName_Android();
			}
			else
			{
				currentVersionName = SceneDataManager.Instance.GameData.DebugAppVersion;
			}
			
			Debug.Log("Return VersionName : " + currentVersionName);
			return currentVersionName;
		}
		
		/// <summary>
		/// アプリケーションのバージョンと、ストアのバージョンを比較する
		/// </summary>
		/// <returns><c>true</c>, if latest version was checked, <c>false</c> otherwise.</returns>
		/// <param name="storeVersion_in">Store version in.</param>
		public static bool CheckLatestVersion( string storeVersion_in )
		{
			int appVersion     = VersionCheck.ConvertCompareInteger( GetAppVersion( ) );
			int convertVersion = VersionCheck.ConvertCompareInteger( storeVersion_in );
			
			if( appVersion < convertVersion ) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// アプリケーションのバージョンと、ストアのバージョンを比較する
		/// </summary>
		/// <returns><c>true</c>, if latest version was checked, <c>false</c> otherwise.</returns>
		/// <param name="storeVersion_in">Store version in.</param>
		public static bool CheckLatestVersion( int storeVersion_in )
		{
			int appVersion = VersionCheck.ConvertCompareInteger( GetAppVersion( ) );
			
			if( appVersion < storeVersion_in ) {
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Joins the first three dot-separated parts as digits. For example, 1.2.3 becomes 123.
		/// Fewer than three parts throws. Multi-digit parts make the comparison misleading: 1.10.0
		/// gives 1100, which is larger than 2.0.0 at 200.
		/// </summary>
		private static int ConvertCompareInteger(
			string bundleVersion   // given 0.1.2
			) 
		{
			char[] delimiterChars = { '.' };
			string[] convert      = bundleVersion.Split( delimiterChars );
			
			// [ 0.1.2 ] -> convertInteger == 012
			string convertInteger = convert[ 0 ]+ convert[ 1 ] + convert[ 2 ];
			
			return int.Parse( convertInteger );
		}
		
	}
}
