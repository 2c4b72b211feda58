/*
 * Asset type, made from the Create menu, that holds a list of key and position pairs.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class charaPosList : ScriptableObject
{
	[System.Serializable]
	public class charaPosListClass
	{
		public string key;
		public int pos;
	}
	public List<charaPosListClass> charaList = new List<charaPosListClass>();
}
