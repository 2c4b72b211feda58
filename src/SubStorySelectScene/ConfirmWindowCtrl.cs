/*
 * Shows a confirmation dialog that states which item and how many units a story will consume, and
 * closes that dialog again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SubStorySelectScene
{
	public class ConfirmWindowCtrl : WindowCtrl
	{
		[SerializeField]
		private Text eviText;

		public WindowAnimation win;

		public StoryInfo mStoryInfo = new StoryInfo();

		public override int id
		{
			get
			{
				return 13;
			}
		}

		/// <summary>
		/// Copies the story from the static MiniStoryWindowCtrl.m_storyInfo, so that value must be
		/// set before this runs.
		/// </summary>
		public void openConfirm()
		{
			this.win.WindowOpenAnimation();
			this.mStoryInfo = MiniStoryWindowCtrl.m_storyInfo;
			this.eviText.text = string.Concat(new object[]
			{
				this.mStoryInfo.CostFileNameJpn,
				"を <color=#E8107BFF>",
				this.mStoryInfo.Cost,
				"</color> コ消費します。\nよろしいですか？"
			});
		}

		public void OnTapBack()
		{
			this.win.WindowCloseAnimation();
		}
	}
}
