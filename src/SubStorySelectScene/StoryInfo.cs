/*
 * Plain data for one story entry: ids, cost, read and new flags, intimacy, still files, start file
 * and event points. IsActive starts true.
 */
namespace SubStorySelectScene
{
    public class StoryInfo
    {
        public bool IsActive = true;

        public int Id;
        public int No;
        public int Type;
        public int CostType;
        public int Cost;
        public int IsRead;
        public int IsNew;
        public int Intimacy;
        public int IsStill;
        public string[] StillFiles;
        public string StartFile;
        public int ShowFlag;
        public string CostFileName;
        public string CostFileNameJpn;
        public int PlayerEventPoint;
        public int CostEventPoint;

        /// <summary>
        /// Marks the entry as an empty slot: IsActive false, Id, No and Cost set to -1, flags
        /// zeroed. StillFiles, StartFile and the cost file names are left unchanged.
        /// </summary>
        public void setVacant()
        {
            IsActive = false;
            Id = -1;
            No = -1;
            Type = 1;
            CostType = 1;
            Cost = -1;
            IsRead = 0;
            IsNew = 0;
            Intimacy = 0;
            IsStill = 0;
            ShowFlag = 1;
            PlayerEventPoint = 0;
            CostEventPoint = 0;
        }
    }
}
