/*
 * Builds the world map from the parsed API data. Maps are sorted by sort_order, a container prefab
 * is created for every BUTTON_IN_CONTAINER maps and filled with buttons, and a map that names a
 * banner image also gets a swipeable banner under the banner control. World.MapDatas records the
 * bannered maps in the order their banners were made. ContainerObjs holds the containers in
 * display order, which WorldMapSwipeCtrl indexes into. ClearWorldMap, called on scene unload,
 * tears all of this down.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// @brief  worldMapAPIのデータからワールドマップのボタンコンテナとイベントバナーを生成する
/// </summary>
public class WorldMapCreator : MonoBehaviour
{
    /// <summary>
    /// ワールドマップのデータ
    /// </summary>
    public class WorldMap
    {
        /// <summary>
        /// バナーを持つマップ。バナーと同じ順番（WorldMapEventBannerCtrlはバナー番号で引く）
        /// </summary>
        public List<WorldMapData> MapDatas = new List<WorldMapData>();
    }

    /// <summary>一つのコンテナに並べるボタンの数</summary>
    public const int BUTTON_IN_CONTAINER = 3;

    [Header("生成先")]
    public Transform ContainerParent;
    public WorldMapEventBannerCtrl EventBannerCtrl;
    public Image BackGround;

    [System.NonSerialized]
    public List<WorldMapButtonContainer> ContainerObjs = new List<WorldMapButtonContainer>();
    [System.NonSerialized]
    public List<RectTransform> BannerObjs = new List<RectTransform>();
    [System.NonSerialized]
    public WorldMap World;

    /// <summary>
    /// ボタンはsort_order順にBUTTON_IN_CONTAINER個ずつコンテナへ、banner_nameのあるマップはバナーへ
    /// </summary>
    public void CreateWorldMap(WorldMapJsonUtility json)
    {
        World = new WorldMap();
        AssetBundleRx.LoadBundleSprite(MapUtil.WORLDMAP_BG, sprite => BackGround.sprite = sprite);

        // OrderBy is stable, so maps with equal sort_order keep their API order.
        var maps = json.world_map.OrderBy(m => m.sort_order).ToList();
        WorldMapButtonContainer container = null;
        for (int i = 0; i < maps.Count; i++)
        {
            // For example, 7 maps create containers at i = 0, 3 and 6, holding 3, 3 and 1 buttons;
            // 0 maps create no container.
            if (i % BUTTON_IN_CONTAINER == 0)
            {
                container = MapUtil.CreatePrefab<WorldMapButtonContainer>(MapUtil.WORLD_CONTAINER, ContainerParent);
                // Each container is given its index in ContainerObjs, taken before it is added.
                container.Initialize(ContainerObjs.Count);
                ContainerObjs.Add(container);
            }
            var button = MapUtil.CreatePrefab<WorldMapButton>(MapUtil.WORLD_BUTTON, container.transform);
            button.InitButton(maps[i], container);
            container.Buttons.Add(button);

            if (!string.IsNullOrEmpty(maps[i].banner_name)) createBanner(maps[i]);
        }
    }

    /// <summary>
    /// バナーのタッチはEventBannerCtrlのスワイプ処理へ
    /// </summary>
    private void createBanner(WorldMapData data)
    {
        var banner = MapUtil.CreatePrefab<RectTransform>(MapUtil.WORLD_BANNER, EventBannerCtrl.transform);
        var img = banner.GetComponent<Image>();
        AssetBundleRx.LoadBundleSprite(data.banner_name, sprite => img.sprite = sprite);

        var trigger = banner.GetComponent<EventTrigger>() ?? banner.gameObject.AddComponent<EventTrigger>();
        addTrigger(trigger, EventTriggerType.PointerDown, EventBannerCtrl.SwipeStart);
        addTrigger(trigger, EventTriggerType.Drag, EventBannerCtrl.OnDrag);
        addTrigger(trigger, EventTriggerType.PointerUp, EventBannerCtrl.SwipeFinish);

        BannerObjs.Add(banner);
        World.MapDatas.Add(data);
    }

    private void addTrigger(EventTrigger trigger, EventTriggerType type, UnityEngine.Events.UnityAction action)
    {
        var entry = new EventTrigger.Entry();
        entry.eventID = type;
        // The event data argument is dropped because the banner control's handlers take no
        // parameters.
        entry.callback.AddListener(_ => action());
        trigger.triggers.Add(entry);
    }

    public void ClearWorldMap()
    {
        for (int i = 0; i < ContainerObjs.Count; i++)
        {
            ContainerObjs[i].ClearContainer();
        }
        ContainerObjs.Clear();
        // World becomes null here, so CreateWorldMap must run again before World is read.
        EventBannerCtrl.ClearEventBannerCtrl();
        BannerObjs.Clear();
        BackGround.sprite = null;
        World = null;
    }
}
