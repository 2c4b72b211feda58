/*
 * Plays an intro movie and, when it ends or when no player is assigned, leaves for the tutorial or
 * the title scene depending on the player's tutorial value. Awake keeps only the singleton
 * instance, tells the scene loader the scene has loaded, and hooks the player's ready and end
 * events; StartMovie then loads and plays.
 */
using torretroLib;
using UnityEngine;
using UnityEngine.UI;

namespace multi
{
	public class MovieManager : SingletonMonoBehaviour<MovieManager> {

        [SerializeField]
        MediaPlayerCtrl scrMedia;

        [HideInInspector]
        public bool Finish;

        bool ready;

        // Use this for initialization
        void Awake () {
            //シングルトン処理
            //他に存在していたら破壊
            if (this != SingletonMonoBehaviour<MovieManager>.Instance)
            {
                // Destroy(this) removes only this component, not its GameObject.
                Destroy(this);
                return;
            }


            //読み込みが完了したのでロード終了
            SingletonMonoBehaviour<SceneLoadManager>.Instance.FinishLoadScene();

            if (scrMedia == null)
            {
                // A tutorial value of 5 goes to the title; any other value sets tutorial progress
                // to 6 and loads the tutorial.
                if(SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isTutorial != 5)
                {
                    SingletonMonoBehaviour<SceneLoadManager>.Instance.tutorialProgress = 6;
                    SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadTutorial();
                }
                else
                {
                    SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.Title);
                }

                return;
            }

            scrMedia.OnReady += this.OnReady;
            scrMedia.OnEnd += this.OnEnd;
        }

        private void OnReady()
        {
            Debug.Log("再生準備完了");

            ready = true;
        }

        public void StartMovie()
        {
            scrMedia.Load("");
            scrMedia.Play();
        }

        private void OnEnd()
        {
            Debug.Log("再生終了");

            // Same branch as in Awake, so finishing the movie and having no player lead to the
            // same scene.
            if(SingletonMonoBehaviour<SceneDataManager>.Instance.PlayerData.isTutorial != 5)
            {
                SingletonMonoBehaviour<SceneLoadManager>.Instance.tutorialProgress = 6;
                SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadTutorial();
            }
            else
            {
                SingletonMonoBehaviour<SceneLoadManager>.Instance.LoadNextScene(SceneState.Title);
            }            
        }

       
    }
}
