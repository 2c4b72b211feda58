using UnityEngine;
using System.Collections;
using multi;
using Dialogue;

/// <summary>
/// Driver of the PrologueDialogue scene, which tutorial steps 1, 4 and 6 of
/// SceneLoadManager.LoadTutorial enter: plays that step's part of the opening story, then goes on
/// to the next step (Title, Movie, Puzzle).
/// </summary>
public class PrologueDialogueManager : MonoBehaviour
{
	/// <summary>
	/// The sheets PrologueManager plays in one go for a returning player, split over the steps.
	/// </summary>
	private string[] getSheets(int progress)
	{
		switch (progress)
		{
			case 1: return new string[] { "main0_1a", "main0_1a1" };
			case 4: return new string[] { "main0_1b" };
			case 6: return new string[] { "main0_1b1" };
		}
		return new string[0];
	}

	IEnumerator Start()
	{
		int progress = SceneLoadManager.Instance.tutorialProgress;
		SceneLoadManager.Instance.FinishLoadScene(false);

		mDialogueManager dialogueSet = Resources.Load<mDialogueManager>("DialogueSet");
		foreach (string sheet in getSheets(progress))
		{
			if (dialogueSet == null)
			{
				break;
			}
			mDialogueManager dialogue = Instantiate(dialogueSet);
			yield return StartCoroutine(dialogue.StartDialogue(sheet, false));
			DestroyImmediate(dialogue.gameObject);
		}

		SceneLoadManager.Instance.tutorialProgress = progress + 1;
		SceneLoadManager.Instance.LoadTutorial();
	}
}
