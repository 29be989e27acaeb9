namespace Game.UI
{
    /// <summary>
    /// 窗口背景遮罩模式. None (the default) adds no mask; Normal adds a transparent one that still
    /// catches clicks; Black adds a dark one using bgMaskAlpha.
    /// </summary>
    public enum UIWindowBgMaskMode
    {
        None,
        Normal,
        Black,
    }
}
