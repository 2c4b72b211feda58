using UnityEngine;
using SimpleJSON;
using Utage;
using multi;

/// <summary>
/// The Novel scene's driver: starts the episode that UtageStarterCtrl or the read-next window handed over
/// (NovelData.CurrentStory) in the novel engine, and once its last page is read reports it read
/// (storyFinishReadingAPI), then offers the next episode (UtagePlusUguiReadNext, window 10) or, after the
/// scenario's last one, returns to the scenario select.
/// </summary>
public class NovelSceneManager : MonoBehaviour
{
    [SerializeField]
    AdvEngine engine;
    [SerializeField]
    NovelAPIManager novelAPIManager;

    bool isFinish;

    void Start()
    {
        SceneLoadManager.Instance.FinishLoadScene(false);
        engine.JumpScenario(SceneDataManager.Instance.NovelData.CurrentStory.StartFile);
    }

    void Update()
    {
        if (isFinish || !engine.IsEndScenario)
            return;
        isFinish = true;
        novelAPIManager.StoryFinishReading(SceneDataManager.Instance.NovelData.CurrentStory.Intimacy, OnFinish);
    }

    void OnFinish(JSONNode data)
    {
        if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.Novel))
            return;
        if (SceneDataManager.Instance.NovelData.Next() != null)
        {
            WindowsManager.Instance.CtrlDic[10].Open();
            return;
        }
        SubstoryDataSender.Fetch();
        SubstoryDataSender.characterIsSpecified = true;
        SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);
    }
}
