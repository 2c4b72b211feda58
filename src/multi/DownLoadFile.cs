/*
 * Downloads single files for DLManager through WWW and writes their bytes with
 * DLManager.WriteBytes. WWWLoadToCacheSave fetches one file from FileServerPath without tracking
 * any state. StartDownLoad sets State and decrements the shared static DLManager.ActiveCount on
 * success, on timeout and on an error with a message. It passes those timeouts and errors to
 * DLManager.TimeOut. Init sets ID and returns the instance, so creating and setting it up can be
 * chained.
 */
using torretroLib;
using System.Collections;
using UnityEngine;

namespace multi
{
	public class DownLoadFile
	{
		private int LIMIT_TIME = 15;

		public DLManager.DLState State;

		public int ID
		{
			get;
			private set;
		}

		public DownLoadFile Init(int id)
		{
			ID = id;
			return this;
		}

		/// <summary>
		/// DLしたファイルをチェックしない
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public IEnumerator WWWLoadToCacheSave(string fileName)
		{
			string fullPath = SingletonMonoBehaviour<DLManager>.Instance.UrlBuilder(DLManager.FileServerPath + fileName);
			using (WWW www = new WWW(fullPath))
			{
				// Yielding the WWW already waits until the request is done, so the progress loop
				// below normally does not iterate.
				yield return www;

				while (!www.isDone)
				{
					Debug.Log(fileName + "の進捗率 : " + www.progress);
					yield return 0;
				}
				if (string.IsNullOrEmpty(www.error) && www.isDone)
				{
					Debug.Log("成功 : " + fileName);
					DLManager.WriteBytes(fileName, www.bytes);
				}
				else
				{
					if (!www.isDone)
					{
						Debug.LogError(fileName + "のDL失敗");
					}
				}
			}
			yield break;
		}

		/// <summary>
		/// ファイルのダウンロード処理
		/// </summary>
		/// <param name="name"> DLファイル名 バージョン情報を除いた物 </param>
		/// <param name="serverPath"> DLするサーバのパス </param>
		/// <param name="filePath"> DLするファイル名 バージョン情報付き </param>
		/// <returns></returns>
		public IEnumerator StartDownLoad(string name, string serverPath, string filePath)
		{
			State = DLManager.DLState.Active;
			using (WWW www = new WWW(serverPath + filePath))
			{
				float time_ = Time.realtimeSinceStartup;

				while (!www.isDone)
				{
					yield return 0;
					// This limit counts total elapsed real time, 15 seconds by default, and does
					// not depend on progress.
					if (Time.realtimeSinceStartup - time_ > LIMIT_TIME)
					{
						Debug.Log("timeOutをする");
						Debug.Log("TimeOutFileName : " + filePath);
						DLManager.ActiveCount--;
						SingletonMonoBehaviour<DLManager>.Instance.TimeOut(filePath, name);
						State = DLManager.DLState.TimeOut;
						yield break;
					}
				}

				if (string.IsNullOrEmpty(www.error) && www.isDone)
				{
					DLManager.WriteBytes(name, www.bytes);
					DLManager.ActiveCount--;
					SingletonMonoBehaviour<DLManager>.Instance.SucessDLCount++;
					State = DLManager.DLState.None;
					yield break;
				}
				else
				{
					// The two Error outcomes leave ActiveCount unchanged; only success and the
					// TimeOut paths decrement it.
					if (!www.isDone)
					{
						Debug.LogError("WWW.isDone");
						State = DLManager.DLState.Error;
						yield break;
					}
					else
					{
						if (!string.IsNullOrEmpty(www.error))
						{
							Debug.LogError("IsNullOrEmpty : " + www.error);
							Debug.LogError("FileName : " + name);
							DLManager.ActiveCount--;
							SingletonMonoBehaviour<DLManager>.Instance.TimeOut(filePath, name);
							State = DLManager.DLState.TimeOut;
							yield break;
						}
						else
						{
							Debug.LogError("Else ERROR");
							State = DLManager.DLState.Error;
						}
					}
				}
			}
		}
	}
}
