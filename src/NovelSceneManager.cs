using UnityEngine;
using SimpleJSON;
using Utage;
using multi;

/// <summary>
/// The Novel scene's driver: starts the episode that UtageStarterCtrl or the read-next window handed over
/// (NovelData.CurrentStory) in the novel engine, and once its last page is read reports it read
/// (storyFinishReadingAPI), then offers the next episode (UtagePlusUguiReadNext, window 10; first the review window, once, when
/// the server asks for one) or, after the scenario's last one, returns to the scenario select.
/// </summary>
public class NovelSceneManager : MonoBehaviour
{
    [SerializeField]
    AdvEngine engine;
    [SerializeField]
    NovelAPIManager novelAPIManager;
    [SerializeField]
    UtagePlus.UtagePlusUguiReview review;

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
            // When the server asks for a review (storyAPI's review), its window comes first, once; its No goes on to read-next.
            if (SceneDataManager.Instance.StoryInfo.review == 1 && !SceneDataManager.Instance.NovelData.neverReview)
            {
                SceneDataManager.Instance.NovelData.neverReview = true;
                review.Open();
                return;
            }
            WindowsManager.Instance.CtrlDic[10].Open();
            return;
        }
        SubstoryDataSender.Fetch();
        SubstoryDataSender.characterIsSpecified = true;
        SceneLoadManager.Instance.LoadNextScene(SceneState.ScenarioSelect);
    }
}
