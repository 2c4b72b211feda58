/*
 * Progress window for the version-marker pass over the temporary cachever folder, with no
 * singleton check. VersionNumReserve writes one marker per temporary file into
 * LoadManager.CacheVerPath, and DeleteTemporaryCacheDel deletes those temporary files. It must run
 * after VersionNumReserve, or there is nothing left to list. WindowClose writes change_per as
 * "true" to PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using System.IO;

namespace multi
{
	public class UpdateFileCheckWin : MonoBehaviour {

		/// <summary>
		/// Set in Awake, so it refers to the last instance to wake.
		/// </summary>
		public static UpdateFileCheckWin upwin;

		[SerializeField]
		private Text loadprogress;

		[SerializeField]
		private Image loadgage;

		[SerializeField]
		private WindowAnimation window;

		/// <summary>
		/// Files handled per progress refresh and frame yield.
		/// </summary>
		private int deleteNunmAtOnce = 50;


		void Awake()
		{
			upwin = this;
		}
		public IEnumerator WindowOpen()
		{
			this.window.WindowOpenAnimation();
			yield return new WaitForSeconds(0.5f);
		}

		public IEnumerator WindowClose()
		{
			this.window.WindowCloseAnimation();

			PlayerPrefs.SetString("change_per","true");
			PlayerPrefs.Save();

			yield return new WaitForSeconds(0.5f);
		}

		public IEnumerator VersionNumReserve()
		{
			if (Directory.Exists(Application.temporaryCachePath + "/cachever"))
			{
				// Each file gets a same-named file in CacheVerPath whose content is its own name;
				// with no cachever folder nothing is shown or written.
				string [] files = Directory.GetFiles(Application.temporaryCachePath + "/cachever" , "*", System.IO.SearchOption.AllDirectories);
				for(int i=0;i<files.Length;i++)
				{
					if(i%deleteNunmAtOnce==0)
					{
						UnityEngine.Debug.Log("Create PerVer:" + ((float)i/(float)files.Length*100f) + "%" );
						float progress = (float)i/(float)files.Length*100f;
						loadprogress.text = Mathf.Floor(progress) + "%";
						this.loadgage.fillAmount = (float)i/(float)files.Length;
						yield return null;
					}
					string fileName = Path.GetFileName(files[i]);
					File.WriteAllText(LoadManager.CacheVerPath + fileName ,fileName);
				}
				this.loadgage.fillAmount = 1f;
				this.loadprogress.text = "100%";
			}
		}

		//一時保存フォルダの削除
		public IEnumerator DeleteTemporaryCacheDel()
		{
			// Resets the gauge even when there is no folder to clear.
			loadgage.fillAmount = 0f;
			loadprogress.text = "0%";
            if (Directory.Exists(Application.temporaryCachePath + "/cachever"))
			{
				string [] files = Directory.GetFiles(Application.temporaryCachePath + "/cachever" , "*", System.IO.SearchOption.AllDirectories);
				for(int i=0;i<files.Length;i++)
				{
					if(i%deleteNunmAtOnce==0)
					{
						UnityEngine.Debug.Log("Deleting CacheVer :"+((float)i/(float)files.Length*100f) + "%");
						float progress = (float)i/(float)files.Length*100f;
						loadprogress.text = Mathf.Floor(progress) + "%";
						this.loadgage.fillAmount = (float)i/(float)files.Length;
						yield return null;
					}
					File.Delete(files[i]);

				}
				this.loadgage.fillAmount = 1f;
				this.loadprogress.text = "100%";
			}
		}			
	}
}
