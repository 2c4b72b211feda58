/*
 * Holds the story list for a story select screen as a ScriptableObject asset, built from a JSON
 * response by Set, which also records the player's point totals and a review value. Set walks the
 * "story" array in order, inserts a vacant placeholder for every skipped story number, and keeps
 * two running counts that the getters return later. The query methods then search the filled list
 * by number or id, and Delete unloads the still images of entries whose IsStill is nonzero. The
 * list is rebuilt from empty on each Set call, so earlier results are discarded.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;



[CreateAssetMenu()]
public class StoryInfosData : ScriptableObject
{
    /// <summary>
    /// Filled only by Set, and indexed by position; vacant placeholders sit in it next to real
    /// stories.
    /// </summary>
    private List<SubStorySelectScene.StoryInfo> infos = new List<SubStorySelectScene.StoryInfo>();
    public int playerEvi;
    public int playerEventPoint;
    public int review;
    /// <summary>
    /// Count of stories whose Type is 2, reset on each Set.
    /// </summary>
    private int normalEndLength;
    /// <summary>
    /// Count of stories with CostType 2 that are already read, reset on each Set.
    /// </summary>
    private int eventIsReadLength;
    public List<SubStorySelectScene.StoryInfo> Infos
    {
        get { return infos; }
    }
    public void Set(JSONNode data)
    {
        Debug.Log(data);
        infos.Clear();
        normalEndLength = 0;
        eventIsReadLength = 0;

        // Number of the last slot added, so gaps can be found; starting at 0 makes the first real
        // number 1 produce no vacant slot.
        int lastNo = 0;
        for (int i = 0; i < data["story"].Count; ++i)
        {
            SubStorySelectScene.StoryInfo info = new SubStorySelectScene.StoryInfo();

            // 空き枠を作る
            while (data["story"][i]["no"].AsInt - lastNo > 1)
            {
                SubStorySelectScene.StoryInfo vacantInfo = new SubStorySelectScene.StoryInfo();
                ++lastNo;
                vacantInfo = createVacantInfo(lastNo);
                infos.Add(vacantInfo);
            }
            info.Id = data["story"][i]["id"].AsInt;
            info.No = data["story"][i]["no"].AsInt;
            info.Type = data["story"][i]["type"].AsInt;
            if (info.Type == 2)
            {
                normalEndLength++;
            }
            info.Cost = data["story"][i]["cost"].AsInt;
            info.CostType = data["story"][i]["costType"].AsInt;
            info.IsRead = data["story"][i]["isRead"].AsInt;
            info.IsNew = data["story"][i]["isNew"].AsInt;
            info.IsStill = data["story"][i]["isStill"].AsInt;
            info.Intimacy = data["story"][i]["intimacy"].AsInt;
            info.CostFileName = data["story"][i]["cost_file_name"];
            info.CostFileNameJpn = data["story"][i]["cost_file_name_jp"];

            // Falls back to the player's totals when event_story_point does not have the key; the
            // fallback cost key is spelled costEventPoint.
            info.PlayerEventPoint = data["event_story_point"]["event_point"] != null ? data["event_story_point"]["event_point"].AsInt : data["player"]["event_point"].AsInt;
            info.CostEventPoint = data["event_story_point"]["cost_event_point"] != null ? data["event_story_point"]["cost_event_point"].AsInt : data["player"]["costEventPoint"].AsInt;
            Debug.Log(data["event_story_point"]["event_point"]);

            if (info.CostType == 2 && info.IsRead == 1)
            {
                eventIsReadLength++;
            }

            if (info.IsStill == 1 && data["story"][i]["stillFile"] != null)
            {
                // The comma-separated list becomes the file names Delete later unloads, and each
                // name is also registered with the resource manager.
                info.StillFiles = ((string)data["story"][i]["stillFile"]).Split(',');

                for (int j = 0; j < info.StillFiles.Length; j++)
                {
                    SubStorySelectScene.ResourceManager.stillName.Add(info.StillFiles[j]);
                }
            }
            info.StartFile = data["story"][i]["startFile"];
            info.ShowFlag = data["story"][i]["show_flag"].AsInt;
            infos.Add(info);

            lastNo = info.No;
        }

        playerEvi = data["player"]["evi"].AsInt;
        playerEventPoint = data["player"]["event_point"].AsInt;
        review = data["review"].AsInt;
    }
    public int GetNormalEndLength()
    {
        return normalEndLength;
    }
    public int GetEventIsReadLength()
    {
        return eventIsReadLength;
    }
    public int MaxStoryNo()
    {
        int value = 0;

        // Vacant slots count here, since they carry a number too.
        foreach (var info in Infos)
        {
            if (value < info.No)
            {
                value = info.No;
            }
        }

        return value;
    }

    public bool HasID(int id)
    {
        foreach (var info in Infos)
        {
            if (info.Id == id)
            {
                return true;
            }
        }

        return false;
    }
    public bool HasNo(int no)
    {
        foreach (var info in Infos)
        {
            if (info.No == no)
            {
                return true;
            }
        }

        return false;
    }
    public bool HasNextStory(int no)
    {
        // Scans every number from 1 up to the highest one, so it is true when any entry, vacant or
        // not, has a number above no; for numbers 1 to 5 and no 3 it returns at i = 4.
        for (int i = 1; i <= MaxStoryNo(); i++)
        {
            if (HasNo(i) && i > no)
            {
                return true;
            }
        }

        return false;
    }

    private SubStorySelectScene.StoryInfo createVacantInfo(int No)
    {
        SubStorySelectScene.StoryInfo info = new SubStorySelectScene.StoryInfo();
        info.setVacant();
        info.No = No;
        return info;
    }

    public int StillCount()
    {
        int n = 0;

        for (int i = 0; i < infos.Count; ++i)
        {
            // Counts entries flagged with a still, not the number of still files.
            if (infos[i].IsStill == 0)
            {
                continue;
            }
            n++;
        }

        return n;
    }

    public void Delete()
    {

        for (int i = 0; i < infos.Count; ++i)
        {
            if (infos[i].IsStill == 0)
            {
                continue;
            }

            foreach (var file in infos[i].StillFiles)
            {
                LoadAsset.AssetBundleFile.Unload(file, false);
            }
        }
    }

    public SubStorySelectScene.StoryInfo GetNext(int storyNumber)
    {
        // Looks at most five numbers ahead and returns the nearest IsActive entry; for storyNumber
        // 2 it checks 3, 4, 5, 6, 7 in that order and returns null if none of them is active.
        for (int i = 1; i <= 5; i++)
        {
            foreach (var info in infos)
            {
                if (info.IsActive && info.No == (storyNumber + i))
                {
                    return info;
                }
            }
        }
        return null;
    }
}
