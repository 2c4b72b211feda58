/*
 * Builds a delete map shaped like a sharp sign, with two lines across and two along columns at the
 * serialized positions; every other cell is left at ParticleWait.
 */
using System;
using System.Linq;
using GameScene.Object;
using UnityEngine;


namespace GameScene.Skill
{
	public class newFixedSharpDelete : NewFixedDelete
	{
		[SerializeField]
		private int ParticleWait;

		[SerializeField]
		[Range(1, 9)]
		public int UpperLinePosition = 7;
		[SerializeField]
		[Range(1, 9)]
		public int UnderLinePosition = 1;
		[SerializeField]
		[Range(1, 9)]
		public int LeftLinePosition = 1;
		[SerializeField]
		[Range(1, 9)]
		public int RightLinePosition = 7;

		protected override void DeleteMapCreate(out int[] DeleteMap, out int ParticleTime)
		{
			ParticleTime = ParticleWait;
			DeleteMap = Enumerable.Repeat(ParticleWait, Grid.width * Grid.height).ToArray();

			for (int i = 0; i < Grid.height; i++)
			{
				int pos = i * Grid.height + (9 - UpperLinePosition);
				// Each line cell gets the loop step i, and where lines cross the first write wins.
				// With the defaults, cell 2 gets 0 from the upper line at i = 0, and the left
				// line's write at i = 6 is skipped unless ParticleWait is 0.
				if (DeleteMap[pos] == ParticleWait) DeleteMap[pos] = i;

				pos = i * Grid.height + (9 - UnderLinePosition);
				if (DeleteMap[pos] == ParticleWait) DeleteMap[pos] = i;
				
				pos = (LeftLinePosition - 1) * Grid.height + (8 - i);
				if (DeleteMap[pos] == ParticleWait) DeleteMap[pos] = i;

				pos = (RightLinePosition - 1) * Grid.height + (8 - i);
				if (DeleteMap[pos] == ParticleWait) DeleteMap[pos] = i;
			}
		}
	}
}
