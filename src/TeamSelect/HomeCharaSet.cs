/*
 * An icon button that loads the image named name plus "_icons" from CardIcons. The load is skipped
 * when the name matches the last one requested.
 */
using multi;
using UnityEngine;
using UnityEngine.UI;

namespace TeamSelect
{
	public class HomeCharaSet : SelectButtonObj
	{
		private string cacheName = string.Empty;

		protected override void Awake()
		{
			base.Awake();
		}

		public void ChangeIcon(string name)
		{
			// cacheName starts empty, so the first call with any non-empty name always loads.
			if (this.cacheName == name)
			{
				return;
			}
			this.cacheName = name;
			base.Permeation(true);
			this.Delete();
			base.GetImage(name + "_icons", FileMoveWatcher.FileType.CardIcons);
			base.Permeation(false);
		}

		public override void Delete()
		{
			base.Delete();
		}
	}
}
