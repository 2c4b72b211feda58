/*
 * Copies scenario fields from one existing ScenarioInfo object to another.
 */
using UnityEngine;

namespace SubStorySelectScene{
    public class ScenarioInfoUtil : MonoBehaviour {

        /// <summary>
        /// Copies Id through IsNew onto clone and leaves origin unchanged; clone keeps its own
        /// IsOpen, Summary and scenarioType.
        /// </summary>
        public static void ValueCopy(ScenarioInfo clone, ScenarioInfo origin) {
            clone.Id = origin.Id;
            clone.Title = origin.Title;
            clone.TitleJpn = origin.TitleJpn;
            clone.Type = origin.Type;
            clone.Popular = origin.Popular;
            clone.Intimacy = origin.Intimacy;
            clone.FileName = origin.FileName;
            clone.GalleryCharacter = origin.GalleryCharacter;
            clone.BackgroundFile = origin.BackgroundFile;
            clone.GalleryCount = origin.GalleryCount;
            clone.DeliveryTime = origin.DeliveryTime;
            clone.IsNew = origin.IsNew;
        }



    }
}
