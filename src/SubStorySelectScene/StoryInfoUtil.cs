/*
 * Copies the values of one StoryInfo into another that already exists. The StillFiles array
 * reference is shared rather than duplicated, and ShowFlag is not copied, so the clone keeps its
 * own value.
 */
using UnityEngine;

namespace SubStorySelectScene
{
    public class StoryInfoUtil : MonoBehaviour
    {
        public static void ValueCopy(StoryInfo clone, StoryInfo origin)
        {
            clone.Id = origin.Id;
            clone.No = origin.No;
            clone.Type = origin.Type;
            clone.CostType = origin.CostType;
            clone.Cost = origin.Cost;
            clone.IsRead = origin.IsRead;
            clone.IsNew = origin.IsNew;
            clone.Intimacy = origin.Intimacy;
            clone.IsStill = origin.IsStill;
            clone.StillFiles = origin.StillFiles;
            clone.StartFile = origin.StartFile;
            clone.CostFileName = origin.CostFileName;
            clone.CostFileNameJpn = origin.CostFileNameJpn;
            clone.PlayerEventPoint = origin.PlayerEventPoint;
            clone.CostEventPoint = origin.CostEventPoint;
        }
    }
}
