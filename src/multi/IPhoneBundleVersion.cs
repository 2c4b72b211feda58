/*
 * Passes through a version string from a native function resolved from the app binary itself via
 * "__Internal".
 */
using System.Runtime.InteropServices;

namespace multi
{
	public class IPhoneBundleVersion {
		[DllImport("__Internal")]
		private static extern string GetVersionName_();
		public IPhoneBundleVersion() {}
		public static string GetAppVersionName_iOS()
		{
			string ret = GetVersionName_();
			return ret;
		}
	}
}
