using System;

namespace Game.UI
{
    /// <summary>
    /// 窗口动画接口. The window must call onComplete when its animation ends, or the manager never
    /// finishes showing or hiding it.
    /// </summary>
    public interface IWindowAnimation
    {
        void EnterAnimation(UIWindowContextData showData, Action onComplete);

        void ExitAnimation(UIWindowContextData hideData, Action onComplete);
    }
}
