/*
 * Reports free device storage in megabytes. StorageAvailableMb calls a native iOS function and
 * throws NotSupportedException on other platforms, while AvailableStorageMB asks Android's StatFs
 * about the data directory, and StorageMB returns that Android value.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace multi
{
	public class Storage
	{
		public static int StorageAvailableMb
		{
			get
			{
				if (Application.platform != RuntimePlatform.IPhonePlayer)
				{
					throw new NotSupportedException();
				}
				return Storage.storageAvailableMb_();
			}
		}

		public static long AvailableStorageMB
		{
			get
			{
				AndroidJavaObject androidJavaObject = new AndroidJavaObject("android.os.StatFs", new object[]
				{
					new AndroidJavaClass("android.os.Environment").CallStatic<AndroidJavaObject>("getDataDirectory", new object[0]).Call<string>("getAbsolutePath", new object[0])
				});
				long num = androidJavaObject.Call<long>("getAvailableBlocksLong", new object[0]);
				long num2 = androidJavaObject.Call<long>("getBlockSizeLong", new object[0]);
				// Free bytes are available blocks times block size, then divided by 1048576
				// (1024*1024). For example, 2,000,000 blocks of 4096 bytes give 7812 MB.
				long num3 = num * num2;
				return num3 / 1048576L;
			}
		}

		public static long StorageMB
		{
			get
			{
				return Storage.AvailableStorageMB;
			}
		}

		[DllImport("__Internal")]
		private static extern int storageAvailableMb_();
	}
}
