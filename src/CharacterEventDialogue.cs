/*
 * Plays one dialogue file behind a curtain. StartDialogue turns the curtain image on, then
 * DialogueExecute spawns a copy of the dialogueSet prefab and waits for its mDialogueManager to
 * finish the file. The copy is then destroyed and the curtain turned off again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterEventDialogue : MonoBehaviour
{
	[SerializeField]
	private Image curtain;
	[SerializeField]
	private GameObject dialogueSet;
	[SerializeField]
	private GameObject dialogueParent;

	private string dialogueFileName;

	public IEnumerator StartDialogue(string fileName)
	{
		dialogueFileName = fileName;
		curtain.enabled = true;

		yield return StartCoroutine(DialogueExecute());

		curtain.enabled = false;
	}

	private IEnumerator DialogueExecute()
	{
		GameObject instance = GameObject.Instantiate(dialogueSet);
		// Moves the new copy to the end of its sibling order.
		instance.transform.SetAsLastSibling();

		// Control comes back here only after the manager's own StartDialogue coroutine has ended.
		yield return StartCoroutine(instance.GetComponent<Dialogue.mDialogueManager>().StartDialogue(dialogueFileName, false, false, false));

		GameObject.DestroyImmediate(instance);
	}
}
