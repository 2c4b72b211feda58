/*
 * Runs the world map scene. Awake registers the load and unload callbacks and posts the world map
 * API. The reply is parsed with JsonUtility and built into buttons and banners, and then the
 * loading screen is hidden and the first animation starts. Scene changes to a map or to home go
 * through goMapTap, so only the first request is taken. The unload callback clears the built
 * objects and the BGM clip.
 */
using UnityEngine;

using multi;

/// <summary>
/// @brief  ワールドマップシーン管理
/// </summary>
/// <remarks>worldMapAPIの結果からWorldMapCreatorにボタンとバナーを作らせ、WorldMapAnimatorで登場させる</remarks>
public class WorldMapManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared on unload, like MapSceneManager.manager.
    /// </summary>
    public static WorldMapManager manager;

    public WorldMapCreator  Creator;
    public WorldMapAnimator Animator;
    public AudioSource      WorldMapBGM;

    private bool goMapTap = false;

    void Awake()
    {
        manager = this;
        SceneLoadManager.Instance.StartLoadScene(sceneLoadFinish);
        SceneLoadManager.Instance.SceneUnLoadCallBack(ClearWorldMap);

        StartCoroutine(NetworkManager.Post(worldMapLoadFinish, MapUtil.WorldAPIForm, MapUtil.WORLD_API, 0));
    }

    /// <summary>
    /// ワールドマップ情報取得後、ボタンを生成して登場演出を始める
    /// </summary>
    void worldMapLoadFinish(SimpleJSON.JSONNode data)
    {
        if (!SceneDataManager.Instance.checkError.APIErrorCheck(data, SceneState.WorldMap, string.Empty, "WorldMap")) return;

        // The SimpleJSON node is turned back into text so that JsonUtility can fill
        // WorldMapJsonUtility's fields.
        var worldMap = JsonUtility.FromJson<WorldMapJsonUtility>(data.ToString());
        Creator.CreateWorldMap(worldMap);

        // Initialize runs after the buttons exist and before the first animation.
        Animator.Initialize();
        SceneDataManager.Instance.NowLoadingHide();
        SceneLoadManager.Instance.FinishLoadScene(false);
        Animator.WorldMapFirstAnim();
    }

    void sceneLoadFinish()
    {
        AssetBundleRx.LoadBundleAudio(MapUtil.WORLDMAP_BGM, clip =>
        {
            WorldMapBGM.clip = clip;
            WorldMapBGM.Play();
        });
    }

    /// <summary>
    /// マップシーンへ
    /// </summary>
    /// <param name="mapId">行き先のマップID</param>
    /// <param name="updateJson">緊急用のマップデータ名（空なら通常のマップデータ）</param>
    public void GoMapScene(int mapId, string updateJson)
    {
        // goMapTap is never reset here, so after one navigation both further taps and GoHomeScene
        // are ignored until the scene loads again.
        if (goMapTap) return;
        goMapTap = true;
        Animator.isSceneLoading = true;

        var stageData = SceneDataManager.Instance.StageData;
        stageData.MapId = mapId;
        stageData.updateJson = updateJson;
        // -1: マップ側で最新ステージを表示位置にする
        stageData.stageNo = -1;

        SceneLoadManager.Instance.LoadNextScene(SceneState.Map);
    }

    public void GoHomeScene()
    {
        if (goMapTap) return;
        goMapTap = true;
        SceneLoadManager.Instance.LoadNextScene(SceneState.Home);
    }

    void ClearWorldMap()
    {
        Creator.ClearWorldMap();
        Animator.ClearAnimator();
        WorldMapBGM.clip = null;
        manager = null;
    }
}
