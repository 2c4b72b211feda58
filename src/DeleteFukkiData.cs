/*
 * Deletes the cached save file at temporaryCachePath/test.csda in Awake, if one exists.
 */
using torretroLib;
using multi;
using UnityEngine;

public class DeleteFukkiData : MonoBehaviour
{
    void Awake()
    {
		string filePath = Application.temporaryCachePath + "/test.csda" ;
		if (System.IO.File.Exists (filePath)) {
			//データ消去
			System.IO.File.Delete (filePath);
			Debug.LogError ("Fukkikinou - DeleteData - Success");
		}


    }
}
