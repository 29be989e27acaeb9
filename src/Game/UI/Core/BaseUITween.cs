namespace Game.UI.Core
{
    /// <summary> 窗口基类的上一层; keeps BaseWindowComponent's virtual Unity messages. </summary>
    public abstract class BaseUITween : BaseWindowComponent
    {
    }
}
