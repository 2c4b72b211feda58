/*
 * Returns from the debug screens to the home scene, clearing both debug flags in the shared stage
 * data first.
 */
using torretroLib;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using multi;

public class PreDebugSceneManager : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        
    }

	public void ReturnHomeScene()
	{
		SceneDataManager.Instance.StageData.isDebug = false;
		SceneDataManager.Instance.StageData.isLeaderSkillDebug = false;
		SceneManager.LoadScene ("Home");
	}



	

}
