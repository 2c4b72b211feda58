/*
 * Debug entry point: on Awake it copies its flags into the helper's static switches, loads the
 * "DialogueSet" manager prefab from Resources, clones it and starts its StartDialogue coroutine
 * with the configured file.
 */
using UnityEngine;

/// <summary>
/// ダイアログのデバッグ再生用クラス
/// </summary>
public class dialogueDebugTool : MonoBehaviour
{
	public const string DIALOGUEOBJ_NAME = "DialogueSet";

	/// <summary>デバッグ用会話ファイル</summary>
	public string dialogue_debugFile = string.Empty;

	/// <summary>ローカルリソースで実行するか</summary>
	public bool isLocalResource = true;


	void Awake()
	{
		// Both switches are set before the dialogue starts, so every loader it calls sees debug
		// mode.
		Dialogue.mDialogueHelper.isLocalResource = this.isLocalResource;
		Dialogue.mDialogueHelper.isDebug = true;

		Dialogue.mDialogueManager dObj = Resources.Load<Dialogue.mDialogueManager>( DIALOGUEOBJ_NAME );
		if ( dObj != null) {
			Dialogue.mDialogueManager instantObj = Instantiate( dObj ) as Dialogue.mDialogueManager;
			StartCoroutine( instantObj.StartDialogue( this.dialogue_debugFile, false, this.isLocalResource, false ) );

		} else {
			Debug.LogError("mDialogueEditor: ダイアログを再生するオブジェクトが見つかりませんでした。");
		}

	}

}
