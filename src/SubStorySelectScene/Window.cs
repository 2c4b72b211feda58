namespace SubStorySelectScene
{
    /// <summary>
    /// WindowsManager.CtrlDic でのウィンドウの id
    /// </summary>
    public enum Window
    {
        list = 1,
        MiniStory = 3,
        StillGallery = 6,   // WindowsManager.WindowsID.GalleryWindow
        ScenarioSortWindow = 8
    }
}
