namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Listens to the events of the window it is registered to
    /// </summary>
    public interface IWindowEventListener
    {
        /// <summary>
        /// Window calls this for every listener under it during Initialize, inactive ones included.
        /// </summary>
        void RegisterEvents(IWindow window);

        void UnregisterEvents();
    }
}
