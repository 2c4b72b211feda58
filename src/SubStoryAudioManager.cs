/*
 * Plays and fades the scene's background music. Start hands LoadBGM to the scene loader as a
 * callback, assigns BGM as the clip, registers the source as BGM with the game audio manager, then
 * finishes loading. FadeOut lowers volume by a fixed step each frame until silent.
 */
using torretroLib;
using multi;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class SubStoryAudioManager : MonoBehaviour
{
    // Fields
    public AudioSource audi;
    public AudioClip BGM;

    // Methods
    public void FadeOut(float diff = 0.005f)
    {
        StartCoroutine(this.FadeOutBGM(diff));
    }

    private IEnumerator FadeOutBGM(float diff)
    {
        // At the default step of 0.005, a source at volume 1 reaches zero after 200 frames.
        while (audi.volume > 0f)
        {
            audi.volume -= diff;
            yield return null;
        }
        yield return null;
    }

    private void LoadBGM()
    {
        audi.Play();
    }

    private void Start()
    {
        SingletonMonoBehaviour<SceneLoadManager>.Instance.StartLoadScene(new UnityAction(LoadBGM));
        this.audi.clip = this.BGM;
        GameAudioManager.SetAudioSource(ref this.audi, GameAudioType.BGM);
        SingletonMonoBehaviour<SceneLoadManager>.Instance.FinishLoadScene(false);
    }
}
