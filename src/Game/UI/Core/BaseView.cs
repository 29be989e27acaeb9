namespace Game.UI.Core
{
    /// <summary> 窗口内的子面板 </summary>
    public abstract class BaseView : BaseWindowComponent
    {
    }
}
