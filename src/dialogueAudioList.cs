/*
 * Serializable asset of string key/value pairs, read from a bundle or Resources by
 * LoadAudioListCo.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class dialogueAudioList : ScriptableObject
{
	[System.Serializable]
	public class dialogueAudioListClass
	{
		public string key;
		public string val;
	}

	public List<dialogueAudioListClass> audiolist = new List<dialogueAudioListClass> ();
}
