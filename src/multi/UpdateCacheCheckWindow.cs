/*
 * Singleton progress window with a blocking curtain, driven as coroutines by a caller. WindowOpen
 * and WindowClose toggle isActive, reset or fill the gauge and wait half a second for the
 * animation. The deletion and check passes walk their input and, every tenth item, refresh the
 * percent text and gauge and yield a frame so progress is drawn. Check also stores
 * LoadManager.fileUrl in PlayerPrefs under update_file after the scan.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using torretroLib;
using System;
using System.IO;

namespace multi
{
	public class UpdateCacheCheckWindow : SingletonMonoBehaviour<UpdateCacheCheckWindow> {

		public static UpdateCacheCheckWindow upwin;

		[SerializeField]
		private Text loadprogress;

		[SerializeField]
		private Text cacheLanguage;

		[SerializeField]
		private Image loadgage;

		[SerializeField]
		private WindowAnimation window;
		[SerializeField]
		private GameObject curtain;

		/// <summary>
		/// Number of items handled between progress refreshes; each refresh yields one frame.
		/// </summary>
		private int deleteNumAtOnce = 10;

		/// <summary>
		/// A copy that is not the registered instance destroys itself before touching isActive.
		/// </summary>
		void Awake()
		{
			if (this != SingletonMonoBehaviour<UpdateCacheCheckWindow>.Instance)
			{
				Destroy(this);
				return;
			}

			isActive = false;
		}

		/// <summary>
		/// True from WindowOpen until WindowClose.
		/// </summary>
		public bool isActive { get; private set; }

		/// <summary>
		/// Shows the download-failure message and opens the window without touching progress or
		/// isActive.
		/// </summary>
		public IEnumerator DLFailedWindow()
		{
			this.cacheLanguage.text = "更新ファイルのダウンロードに失敗しました。\n通信環境が良い場所で行って下さい。";

			this.window.WindowOpenAnimation();
			curtain.SetActive(true);
			yield return new WaitForSeconds(0.5f);

		}
		/// <summary>
        /// WindowOpen
		/// </summary>
		/// <returns>The open.</returns>
		/// <param name="isCache">If set to <c>true</c> is cache.</param>
		public IEnumerator WindowOpen( bool isCache = false )
		{
            
            // isCache only picks the message: file cleanup when true, update check otherwise.
            this.isActive = true;

            this.cacheLanguage.text = isCache ? "不要なファイルを削除しております。\nしばらくお待ちください。" :
                                                "更新データの確認をしております。\nしばらくお待ちください。";
			this.loadprogress.text = "0%";
			this.loadgage.fillAmount = 0f;

			this.window.WindowOpenAnimation();
			curtain.SetActive(true);
			yield return new WaitForSeconds(0.5f);
		}

		public IEnumerator WindowClose()
		{
            this.isActive = false;
			this.loadprogress.text = "100%";
			this.loadgage.fillAmount = 1f;

			this.window.WindowCloseAnimation();
            curtain.SetActive(false);
			yield return new WaitForSeconds(0.5f);
		}

        /// <summary>
        /// Takes progress from 0 to 1; 0.125 becomes 12.5 and is shown as "13%", while the gauge
        /// gets 0.125 as is.
        /// </summary>
        public void UpdateProgress(float progress, bool isCache = false)
        {
            cacheLanguage.text = isCache ? "不要なファイルを削除しております。\nしばらくお待ちください。" :
                                           "更新データの確認をしております。\nしばらくお待ちください。";
            float p = progress * 100f;
            this.loadprogress.text = Math.Round(p, 0, MidpointRounding.AwayFromZero).ToString() + "%";
            this.loadgage.fillAmount = progress;
        }

        /// <summary>
        /// Caches the clean.
        /// 不要キャッシュの削除
        /// </summary>
        /// <returns>The clean.</returns>
        /// <param name="deleteLayoutInfo">Layout info.</param>
        public IEnumerator DeleteCacheFile(string[] deleteLayoutInfo)
		{
			// A null list only logs and ends the coroutine.
			if(deleteLayoutInfo == null)
			{
				UnityEngine.Debug.Log("DeleteLayoutInfoがNULL");
				yield break;
			}

            cacheLanguage.text = "不要なファイルを削除しております。\nしばらくお待ちください。";
			for(int i = 0;i<deleteLayoutInfo.Length;i++)
			{
				//強制コンティニュー
				if(deleteLayoutInfo[i].StartsWith("\t") || deleteLayoutInfo[i] == string.Empty)
					continue;

				// Skipped lines never reach this test, so a skipped index that is a multiple of
				// ten gives no refresh. At i = 20 of 30 the text shows "66%".
				if(i%deleteNumAtOnce==0)
				{
					UnityEngine.Debug.Log("Deleting: "+((float)i/deleteLayoutInfo.Length*100f) + "%");
					float progress = (float)i/deleteLayoutInfo.Length *100f;
					loadprogress.text = Mathf.Floor(progress) + "%";
					this.loadgage.fillAmount = (float)i/(float)deleteLayoutInfo.Length;
					yield return null;
				}
				//---ファイルバージョンの削除

				for(int l=15;l>0;l--)
				{
					// Tries the name with suffix 15 down to 1 and stops at the first call that
					// returns true; the file itself is deleted afterwards.
					if(LoadManager.DeleteCacheVersionFile(deleteLayoutInfo[i]+l.ToString()))
					{
						break;
					}
				}
                LoadManager.DeleteCacheFile(deleteLayoutInfo[i]);
			}
			// Ends with the gauge reset to zero.
			this.loadprogress.text = "0%";
			this.loadgage.fillAmount = 0f;
        }


        /// <summary>
        /// Delete Check.
        /// キャッシュファイルのチェック.
        /// </summary>
        /// <returns>The check.</returns>
        /// <param name="layoutInfo">Layout info.</param>
        public IEnumerator Check(string[] layoutInfo)
		{
            cacheLanguage.text = "キャッシュの削除をしています。\nしばらくお待ちください。";
            for (int i = 0; i < layoutInfo.Length; i++)
			{
				//強制コンティニュー
				if(layoutInfo[i].StartsWith("\t") || layoutInfo[i] == string.Empty)
                    continue;

				if(i%deleteNumAtOnce==0)
				{
					UnityEngine.Debug.Log("Deleting: "+((float)i/layoutInfo.Length*100f) + "%");
					float progress = (float)i/layoutInfo.Length *100f;
					loadprogress.text = Mathf.Floor(progress) + "%";
					this.loadgage.fillAmount = (float)i/(float)layoutInfo.Length;
					yield return null;
				}
				// The first tab field must split on dots into at least three parts, the third an
				// integer version. For "a.b.3" this calls CacheCheckVersion("a", 3); version 1 or
				// lower is left alone.
				string[] eachInfo = layoutInfo[i].Split('\t');
				string[] fileInfo = eachInfo[0].Split('.');
				if(int.Parse(fileInfo[2]) > 1)
				{
                    LoadManager.CacheCheckVersion(fileInfo[0], int.Parse(fileInfo[2]));
				}
                
			}
			this.loadprogress.text = "100%";
			this.loadgage.fillAmount = 1f;

			// The saved URL is kept in PlayerPrefs once the whole scan has finished.
			PlayerPrefs.SetString("update_file",LoadManager.fileUrl);
			PlayerPrefs.Save();

		}


		public IEnumerator VersionCheck(UpdateFileTable table)
		{
			loadgage.fillAmount = 0f;
			loadprogress.text = "0%";

			int length = table.All.Count;
			int count = 0;
			foreach(var file in table.All)
			{
				// Progress here is rounded, not floored; the gauge is not set to full at the end.
				if(count%deleteNumAtOnce==0)
				{
					UnityEngine.Debug.Log("Deleteing :"+((float)count/(float)length*100f) + "%");
					float progress = (float)count/(float)length*100f;
					loadprogress.text =Math.Round(progress, 0, MidpointRounding.AwayFromZero).ToString()+"%";
					this.loadgage.fillAmount = (float)count/(float)length;
					yield return null;
				}

				// Only entries with version 2 or higher are removed, and only when they exist
				// under the download cache path.
				if(file.Version >=  2)
				{
					if(File.Exists(DLManager.CachePath+ file.FileName))
						File.Delete(DLManager.CachePath+ file.FileName);
				}
				count++;
			}
		}

		/// <summary>
		/// 一時フォルダ内のファイルを削除する.
		/// </summary>
		/// <returns>The file move persistent.</returns>
		public IEnumerator CacheFileMovePersistent()
		{
			loadgage.fillAmount = 0f;
			loadprogress.text = "0%";
            // Deletes every file found under the temporary cache folder, then shows full progress
            // and restores the update-check message after the frame ends.
            if (Directory.Exists(Application.temporaryCachePath + "/cache"))
			{
				string [] files = Directory.GetFiles(Application.temporaryCachePath + "/cache" , "*", System.IO.SearchOption.AllDirectories);
				cacheLanguage.text = "不要なファイルを削除しています。\nしばらくお待ちください。";
				for(int i=0;i<files.Length;i++)
				{
					if(i%deleteNumAtOnce==0)
					{
						UnityEngine.Debug.Log("Deleteing :"+((float)i/(float)files.Length*100f) + "%");
						float progress = (float)i/(float)files.Length*100f;
						loadprogress.text =Math.Round(progress, 0, MidpointRounding.AwayFromZero).ToString()+"%";
						this.loadgage.fillAmount = (float)i/(float)files.Length;
						yield return null;
					}
					string fileName = Path.GetFileName(files[i]);
					File.Delete(Application.temporaryCachePath + "/cache/" + fileName);

				}
			}
			this.loadgage.fillAmount = 1f;
			this.loadprogress.text = "100%";
			yield return new WaitForEndOfFrame();
			cacheLanguage.text = "更新データの確認をしております。\nしばらくお待ちください。";
		}

		public void CompProgress()
		{
			loadgage.fillAmount = 1f;
			loadprogress.text = "100%";
		}

		/// <summary>
		/// Deletes the first existing persistent file named fileName plus .1 through .98 and stops
		/// there.
		/// </summary>
		IEnumerator deleteFileVersion(string fileName)
		{
			for(int j=1;j<99;j++)
			{
				string path = Application.persistentDataPath + "/" + fileName+"."+j;
				if(File.Exists(path))
				{
					UnityEngine.Debug.Log("FileVerSionを削除 : "+ fileName + "." + j);
					File.Delete(path);
					yield break;
				}
			}
		}

	}
}
