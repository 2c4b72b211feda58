using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Live2d
{
	/// <summary>
	/// Layout of a model's texture atlas (the "&lt;model&gt;_layout" JSON): atlas size and where each
	/// part image sits in it.
	/// </summary>
	[System.Serializable]
	public class TextureAtlasLayout
	{
		public int width;
		public int height;
		public List<TextureLayout> frames = new List<TextureLayout>();

		public static TextureAtlasLayout loadJson(byte[] bytes)
		{
			return JsonUtility.FromJson<TextureAtlasLayout>(Encoding.UTF8.GetString(bytes));
		}

		public List<TextureLayout> getFrames()
		{
			return frames;
		}
	}

	/// <summary>
	/// One part image: its own size, its place in the atlas and the trimmed-off offset.
	/// </summary>
	[System.Serializable]
	public class TextureLayout
	{
		public int srcWidth;
		public int srcHeight;
		public int x;
		public int y;
		public int trimX;
		public int trimY;
	}
}
