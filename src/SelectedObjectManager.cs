/*
 * Tracks the first enabled instance as a shared singleton, holding references to the currently
 * selected character, scenario and story objects.
 */
using UnityEngine;

public class SelectedObjectManager : MonoBehaviour
{
    public static SelectedObjectManager Instance;
    public GameObject MCharacter;
    public GameObject MScenarioButton;
    public GameObject MStoryButton;

    public void OnEnable()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }
}
