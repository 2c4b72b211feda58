namespace SubStorySelectScene
{
    /// <summary>
    /// WindowsManager.CtrlDic での各ウィンドウの id
    /// </summary>
    public enum CtrlType
    {
        CHARACTERYIEW = 0,
        SCENARIO = 1,
        BACKGROUND = 4,
        PROFILE = 5
    }
}
