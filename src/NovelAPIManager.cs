/*
 * Sends story start and finish notices to the server for the current novel story. Each method
 * takes the ids from SceneDataManager's NovelData, packs them as a JSON string into a "params"
 * form field next to the player's "uid", and hands the form and the caller's callback to a
 * NetworkManager.Post coroutine.
 */
using multi;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;

public class NovelAPIManager : MonoBehaviour
{
    /// <summary>
    /// ストーリー開始API接続処理
    /// </summary>
    /// <param name="callback">応答後の処理を書いたメソッド</param>
    public void StoryStartReading(UnityAction<JSONNode> callback)
    {
        var req = new WWWForm();
        var param = new LitJson.JsonData();
        param["scenarioId"] = SceneDataManager.Instance.NovelData.ScenarioId;
        param["storyId"] = SceneDataManager.Instance.NovelData.CurrentStory.Id;

        req.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
        req.AddField("params", param.ToJson());
        Debug.Log("StoryStartAPI");
        // The coroutine runs on this component, so deactivating or destroying its GameObject stops
        // it, and the callback may then never run.
        StartCoroutine(NetworkManager.Post(callback, req, "storyStartReadingAPI"));
    }

    /// <summary>
    /// ストーリー終了API接続処理
    /// </summary>
    /// <param name="callback">応答後の処理を書いたメソッド</param>
    public void StoryFinishReading(int intimacy, UnityAction<JSONNode> callback)
    {
        var req = new WWWForm();
        var param = new LitJson.JsonData();
        param["characterId"] = SceneDataManager.Instance.NovelData.CharacterId;
        param["scenarioId"] = SceneDataManager.Instance.NovelData.ScenarioId;
        param["storyId"] = SceneDataManager.Instance.NovelData.CurrentStory.Id;
        // Unlike the start request, the finish request also carries the character id and the
        // caller's intimacy value as a JSON number.
        param["intimacy"] = intimacy;

        req.AddField("uid", SceneDataManager.Instance.PlayerData.Uid);
        req.AddField("params", param.ToJson());
        StartCoroutine(NetworkManager.Post(callback, req, "storyFinishReadingAPI"));
    }
}
