/*
 * Opening splash scene. It picks one of the Voice clips at random and waits for the scene load to
 * finish. It plays the clip after half a second and waits for it to end. It then chooses the next
 * scene from the player's tutorial state and uid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using torretroLib;
using multi;

namespace multi
{
    public class Splash : MonoBehaviour
    {
        //スプラッシュ
        [SerializeField]
        private AudioClip[] Voice;
        private AudioSource audioSource;

        private void Start()
        {
            //audio
            audioSource = GetComponent<AudioSource>();
            audioSource.loop = false;
            //clip
            int n = Random.Range(0, Voice.Length);
            audioSource.clip = Voice[n];

            SingletonMonoBehaviour<SceneLoadManager>.Instance.StartLoadScene(FinishLoadSplash);
            SingletonMonoBehaviour<SceneLoadManager>.Instance.FinishLoadScene(false);
        }

        private void FinishLoadSplash()
        {
            StartCoroutine(PlayVoice());
        }

        private IEnumerator PlayVoice()
        {
            yield return new WaitForSeconds(0.5f);

            audioSource.Play();
            // A null clip skips this wait, so the scene change follows the 0.5 second delay
            // directly.
            if (audioSource.clip != null)
            {
                yield return new WaitForSeconds(audioSource.clip.length);
            }

            // isTutorial 0 with an empty Uid goes to DLSplash, isTutorial 0 with a Uid goes to
            // Title, and any other isTutorial value goes to Movie.
            if (SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isTutorial == 0 
                && SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.Uid == string.Empty)
            {
                SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.DLSplash);
            }
            else if (SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isTutorial == 0)
            {
                SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.Title);
            }
            else
            {
                SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.Movie);
            }
        }
    }
}
