/*
 * Serializable holder for three sprites and one AudioClip, assignable in the Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class DownLoadCharaImgs
{
	[SerializeField]
	public Sprite Chara;

	[SerializeField]
	public Sprite Desc;

	[SerializeField]
	public Sprite Serif;

	[SerializeField]
	public AudioClip Sound;
}
