/*
 * Bond story window on the gacha result screen: choosing the story records the character and bond
 * scenario type, then goes to scenario select when story data is loaded, or opens the download
 * window otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using torretroLib;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using multi;
using LitJson;
using SimpleJSON;
using DataManager;
using Gacha;

public class Gacha2KizunaStoryOpenWin : KizunaStoryOpenWin
{
    /// <summary>
    /// ガチャ2マネージャー
    /// </summary>
    [SerializeField]
    private Gacha2PartyManager manager;

    /// <summary>
    /// キズナストーリー開始
    /// </summary>
    public override void GoStory()
    {
        SubstoryDataSender.characterIsSpecified = true;
        SubstoryDataSender.characterId = CharaID;
        SubstoryDataSender.scenarioType = SubstoryDataSender.ScenarioType.Kizuna;
        PlayerPrefs.SetInt("substoryCharacterID", CharaID);

        if (SceneDataManager.Instance.PlayerData.isUtageLoadEnd == 1)
        {
            // The BGM fade starts but is not awaited before the scene load.
            manager.startFadeoutBGMAndDestroy();
            SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);
        }
        else
        {
            storyDownloadWin.gameObject.SetActive(true);
            storyDownloadWin.downloadWin.WindowOpenAnimation();
        }
    }

}
