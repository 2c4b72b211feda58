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
			int compare = VersionCheck.CompareVersion( GetAppVersion( ), storeVersion_in );
			
			if( compare < 0 ) {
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
		/// Missing parts count as 0 and only leading digits of a part are used. Multi-digit parts make the comparison misleading: 1.10.0
		/// gives 1100, which is larger than 2.0.0 at 200.
		/// </summary>
		private static int ConvertCompareInteger(
			string bundleVersion   // given 0.1.2
			) 
		{
			char[] delimiterChars = { '.' };
			string[] convert      = bundleVersion.Split( delimiterChars );
			
			// [ 0.1.2 ] -> convertInteger == 012
			string convertInteger = "";
			for( int i = 0; i < 3; i++ ) {
				convertInteger += i < convert.Length ? LeadingDigits( convert[ i ] ) : "0";
			}
			
			int result;
			return int.TryParse( convertInteger, out result ) ? result : 0;
		}
		
		private static int CompareVersion( string left, string right )
		{
			string[] l = left.Split( '.' );
			string[] r = right.Split( '.' );
			for( int i = 0; i < Mathf.Max( l.Length, r.Length ); i++ ) {
				int a = 0;
				int b = 0;
				if( i < l.Length ) { int.TryParse( LeadingDigits( l[ i ] ), out a ); }
				if( i < r.Length ) { int.TryParse( LeadingDigits( r[ i ] ), out b ); }
				if( a != b ) {
					return a < b ? -1 : 1;
				}
			}
			return 0;
		}
		
		private static string LeadingDigits( string part )
		{
			int end = 0;
			while( end < part.Length && char.IsDigit( part[ end ] ) ) {
				end++;
			}
			return end == 0 ? "0" : part.Substring( 0, end );
		}
		
	}
}
