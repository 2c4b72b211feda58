/*
 * Keeps a shared list of character button objects and turns all their Button components on or off
 * together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterObjListManager : MonoBehaviour
{

	public static CharacterObjListManager Instance;

	public List<GameObject> mCharacterList = new List<GameObject>();

    void OnEnable()
    {
        // Only the first enabled instance is stored; later ones don't replace it while it exists.
        if (Instance == null) {Instance = this;}
    }

    public void SetInteractable( bool b )
    {
        foreach( GameObject g in mCharacterList )
        {
            g.GetComponent<Button>().interactable = b;
        }
    }

}
