/*
 * Applies the weather chosen in the inspector by passing its enum ordinal to SetTenki.
 */
using GameScene.Manager;
using UnityEngine;

namespace GameScene.Skill
{
	public class WeatherSet : LeaderSkill
	{
		/// <summary>
		/// Ordinals run from normal = 0 to rain = 6, so reordering the names changes the value
		/// sent.
		/// </summary>
		public enum weatherType
		{
			normal,
			santa,
			frozen_wind,
			blizzard,
			snow,
			sun,
			rain
		}

		[SerializeField]
		private weatherType Type;

		protected override void BeginAction()
		{
			PieceManager.action.SetTenki((int)Type);
		}
	}
}
