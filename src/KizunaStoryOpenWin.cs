/*
 * Announces a newly opened character story. SetKizunaWin fills in the icon, title and character
 * ID, and SetWindow_Active opens the window with a sound. GoStory hands the character to the
 * substory selection and then shows either a download window or the ScenarioSelect scene.
 */
using torretroLib;
using multi;
using UnityEngine;
using UnityEngine.UI;
  
    public class KizunaStoryOpenWin : MonoBehaviour
    {
        public WindowAnimation win;
        public Image Icon;
        public Text StoryName;

        [System.NonSerialized]
        public int CharaID;

        [SerializeField]
        protected utage.StoryDownloadWin storyDownloadWin;

        [System.NonSerialized]
        public bool isOpened = true;

        public void SetWindow_Active()
        {
            isOpened = true;
            win.Init();
            gameObject.SetActive(true);
            win.WindowOpenAnimation();
            GetComponent<AudioPlayer>().AudioPlay(AudioPlayer.SoundType.special);
        }

        public void SetWindow_InActive()
        {
            isOpened = false;
            win.WindowCloseAnimation();
        }

        public void SetKizunaWin(Sprite Iconsprite, string storyName, int characterID)
        {
            Icon.sprite = Iconsprite;
            StoryName.text = storyName;
            CharaID = characterID;
        }

        /// <summary>
        /// The character is stored in SubstoryDataSender and PlayerPrefs before the load check, so
        /// the download path also keeps it. Only when isUtageLoadEnd is 1 are resources released
        /// and ScenarioSelect loaded.
        /// </summary>
        public virtual void GoStory()
        {
            SubstoryDataSender.characterIsSpecified = true;
            SubstoryDataSender.characterId = CharaID;
            SubstoryDataSender.scenarioType = SubstoryDataSender.ScenarioType.Normal;
            PlayerPrefs.SetInt("substoryCharacterID", CharaID);
            if (SceneDataManager.Instance.PlayerData.isUtageLoadEnd != 1)
            {
                storyDownloadWin.gameObject.SetActive(true);
                storyDownloadWin.downloadWin.WindowOpenAnimation();
                return;
            }

            GameScene.Manager.PieceManager.action.DeleteParticle();
            GameScene.Manager.AudioManager.audioManager.SeUnload();
            SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);
            GameScene.Manager.PieceManager.action.DeleteCache();
            Live2dController.Instance.DeleteLive2D();
        }
    }
