/*
 * Plays two kinds of dialogue steps. The poem controller splits a step's text into lines, clones a
 * hidden panel template and one hidden text template per line, and runs a coroutine that fades the
 * lines in one by one, each waiting for the left mouse button, then fades out and destroys the
 * panel. The sound controller looks up the step's template name in the manager's audio name table
 * and plays the clip, loaded either through an asset bundle callback or synchronously from
 * Resources. Both report a running step through inProcess.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Dialogue
{
	public class mDialoguePoemCtrl : mDialogueObjCtrl
	{

		public RectTransform PoemParent;
		public Text PoemObj;

		public Vector2 DefaultRectSize = new Vector2( 1280, 720 );
		public float VerticalSpaceSize = 49.0f;
		public float PoemFadeInTime = 1.0f;

		private RectTransform rectTrans;

		private List<Text> processPoem;
		private RectTransform processRect;

		private WaitForSeconds poemWait = new WaitForSeconds ( 0.5f );

		#region ダイアログオブジェクト関数

		public override void Initialize()
		{
			base.Initialize ();

			rectTrans = GetComponent<RectTransform> ();
			// Each cloned line copies this zero alpha, so lines start invisible until PoemProcess
			// fades them in; the panel template stays inactive and only its clones are shown.
			PoemObj.GetComponent<CanvasGroup>().alpha = 0.0f;
			PoemObj.text = string.Empty;
			PoemParent.gameObject.SetActive( false );

		}

		public override void DONext( mainStory.Param mainStParam )
		{
			// A step whose animation is "clear", in any letter case, is ignored and inProcess is
			// left unchanged.
			if ( mainStParam.animation.ToLower().Equals("clear") )
				return;

			inProcess = true;
			createPoemObjs( mainStParam );
			StartCoroutine( PoemProcess() );

		}

		public override void FinishProcess( bool isPuzzle)
		{
			StopAllCoroutines ();
			inProcess = false;
		}

		public override void Destroy()
		{
			PoemParent = null;
			PoemObj = null;
			rectTrans = null;
			manager = null;

		}

		#endregion

		#region メソッド実体

		private IEnumerator PoemProcess()
		{

			for (int poemIdx=0, poemNum=processPoem.Count; poemIdx < poemNum; poemIdx++ ) {
				processPoem [poemIdx].GetComponent<CanvasGroup> ().DOFade ( 1.0f, PoemFadeInTime );

				// The half-second wait comes before polling, so holding the button down advances
				// at most one line every 0.5 s.
				yield return poemWait;

				while ( true ) {
					if ( Input.GetMouseButton(0) )
						break;

					yield return null;
				}

				// Skip is checked only after a click, so the remaining lines are never faded in
				// and the panel fades out at once.
				if ( manager.isSkip )
					break;

			}

			// inProcess stays true until this fade-out completes; only then is the panel destroyed
			// and processRect cleared.
			processRect.GetComponent<CanvasGroup>().DOFade( 0.0f, PoemFadeInTime ).
			OnComplete( () => { 
				inProcess = false;
				Destroy( processRect.gameObject );
				processRect = null;

			} );

			yield return null;
		}

		private void createPoemObjs( mainStory.Param mainStParam )
		{
			string[] sArray = mainStParam.text.Split( '\n' );

			RectTransform instanceRect = Instantiate( PoemParent ) as RectTransform;
			instanceRect.transform.SetParent( rectTrans, false );
			instanceRect.GetComponent<CanvasGroup>().alpha = 1.0f;
			instanceRect.gameObject.SetActive( true );
			// Height is one VerticalSpaceSize per line: three lines give 49 × 3 = 147 against the
			// default width of 1280.
			instanceRect.sizeDelta = new Vector2( DefaultRectSize.x, VerticalSpaceSize * sArray.Length );
			processRect = instanceRect;

			processPoem = new List<Text> ();

			for ( int i = 0; i < sArray.Length; i++ )  {
				Text instanceText = Instantiate( PoemObj ) as Text;
				instanceText.transform.SetParent( instanceRect, false ); 
				instanceText.text = sArray[ i ];
				instanceText.gameObject.SetActive( true );

				processPoem.Add( instanceText );

			}
		}

		#endregion
	}

	[RequireComponent (typeof (AudioSource))]
	public class mDialogueSECtrl : mDialogueObjCtrl
	{

		private AudioSource SESource;

		#region ダイアログオブジェクト関数

		public override void Initialize()
		{
			base.Initialize ();
			SESource = GetComponent<AudioSource> ();
			SESource.volume = 1.0f;
			SESource.loop = false;
			SESource.playOnAwake = false;

		}

		public override void DONext( mainStory.Param mainStParam )
		{

			string getKey = mainStParam.templateName;

			if ( manager.AudioFileNameList.ContainsKey (getKey) ) {

				string fileName = manager.AudioFileNameList [getKey];
				SESource.Stop ();

				// Only the bundle path marks the step busy, because the clip arrives in a
				// callback; the Resources path plays at once and leaves inProcess alone.
				if (!mDialogueHelper.isLocalResource) {
					inProcess = true;

					AssetBundleRx.LoadBundleAudio( fileName,
						( AudioClip clip ) => {
							SESource.clip = clip;
							SESource.Play();
							inProcess = false;
						},
						() => {
							Debug.LogWarning( mDialogueHelper.LoadErrorText + fileName );
							inProcess = false;
						}
					);
				} 
				else {
					AudioClip clip = Resources.Load<AudioClip> ( mDialogueHelper.PATH_SE + fileName );
					if ( clip == null ){
						Debug.LogWarning ( mDialogueHelper.LoadErrorText + fileName );
					} else {
						SESource.clip = clip;
						SESource.Play ();
					}
				}
			}
			else {
				Debug.LogWarning( "mDialogueManager: このSE・Voice名は登録されていないようです：\u3000" + getKey );
			}

		}

		public override void FinishProcess( bool isPuzzle )
		{
			inProcess = false;
		}

		public override void Destroy()
		{
			SESource.clip = null;
			SESource = null;
			manager = null;

		}

		#endregion
	}
}
