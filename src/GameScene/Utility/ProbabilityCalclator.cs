using System.Collections.Generic;

namespace GameScene.Utility
{
	public static class ProbabilityCalclator
	{
		/// <summary>
		/// Picks a key with a chance of its weight over the sum of all weights, with
		/// UnityEngine.Random. Keys of weight 0 or less are never picked; an empty table gives
		/// default(T), which for the drop table means a random normal piece.
		/// </summary>
		public static T DetermineFromDict<T>(Dictionary<T, int> dict)
		{
			int total = 0;
			foreach (var pair in dict)
			{
				if (pair.Value > 0) total += pair.Value;
			}
			if (total <= 0) return default(T);
			int r = UnityEngine.Random.Range(0, total);
			foreach (var pair in dict)
			{
				if (pair.Value <= 0) continue;
				if (r < pair.Value) return pair.Key;
				r -= pair.Value;
			}
			return default(T);
		}
	}
}
