/*
 * Wraps a tutorial character object. It takes the first Image and Text below the given Transform,
 * inactive ones included, so callers can swap the sprite and the dialogue text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Tutorial
{
	/// <summary>
	/// チュートリアルのチビキャラ（吹き出し付きの画像とセリフ）
	/// 渡されたTransform以下のImageとTextを使う
	/// </summary>
	public class ChibiCharaClass
	{
		Image image;
		Text serif;

		public ChibiCharaClass(Transform chibi)
		{
			image = chibi.GetComponentInChildren<Image>(true);
			serif = chibi.GetComponentInChildren<Text>(true);
		}

		public Sprite ChibiCharaSprite
		{
			set { image.sprite = value; }
		}

		public void ChangeText(string text)
		{
			serif.text = text;
		}
	}
}
