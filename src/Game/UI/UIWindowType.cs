namespace Game.UI
{
    /// <summary>
    /// 窗口层级. Each value is also the layer's base sorting order (UIManager.InitWindowRoot), so
    /// the values must be distinct and rise with the layer.
    /// </summary>
    public enum UIWindowType
    {
        Normal = 100,   //普通窗口
        Fixed = 200,    //固定窗口
        Popup = 300,    //弹出窗口
        Top = 400,      //顶层窗口
    }
}
