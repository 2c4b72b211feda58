namespace SubStorySelectScene
{
    /// <summary>
    /// 背景ウィンドウの表示状態。Open(int) に渡す。
    /// </summary>
    public enum ViewState
    {
        OnView = 0,     // キャラクター一覧
        OnSelect = 1    // シナリオ選択中
    }
}
