namespace Game.UI.Core
{
    /// <summary>
    /// Components under a window that want to know when the window has finished its init; called
    /// by the manager after the window's own InitEnd.
    /// </summary>
    public interface IWindowInit
    {
        void OnWindowInitEnd();
    }
}
