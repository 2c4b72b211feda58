/*
 * Plain data for one scenario as parsed from the server, with a numeric key derived from its
 * delivery time.
 */
using UnityEngine;

namespace SubStorySelectScene {
    /* サブシナリオ情報を保持するクラス */
    public class ScenarioInfo {
        public int Id;
        public string Title;
        public string TitleJpn;
        public int Type;
        public int Popular;
        public int Intimacy;
        public string FileName;
        public string GalleryCharacter;
        public string BackgroundFile;
        public int GalleryCount;
        public string DeliveryTime;
        public int IsNew;
         public int IsOpen;
        public string Summary;
        public  int scenarioType;

        /// <summary>
        /// Splits on '/', ':' and ' ' and weights part i by 100^(count - i): "1/2 3:4" gives
        /// 102030400. Each part must parse as an integer.
        /// </summary>
        public int IntDeliveryTime {
            get {
                string[] date = DeliveryTime.Split('/', ':', ' ');

                int answer = 0;
                for (int i = 0; i < date.Length; i++) {
                    answer += int.Parse(date[i]) * (int)Mathf.Pow(100, date.Length - i);
                }

                return answer;
            }
        }
    }
}
