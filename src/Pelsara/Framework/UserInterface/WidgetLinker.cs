using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;

namespace Pelsara.Framework.UserInterface
{
    /// <summary>
    /// Links all window event listeners on this game object to the window with the given ID once the window service is ready.
    /// </summary>
    [RequireComponent(typeof(IWindowEventListener))]
    public class WidgetLinker : MonoBehaviour
    {
        /// <summary>
        /// ID of the window we want to register to
        /// </summary>
        [SerializeField]
        private WindowID windowId;


        /// <summary>
        /// Resolved asynchronously; Initialize runs only once the service reports Ready.
        /// </summary>
        private ServiceReference<IWindowService> windowService;

        private IWindowEventListener[] eventListeners;

        private IWindow window;

        private void Awake()
        {
            // Collected once in Awake; listeners added to this object later are not linked.
            eventListeners = GetComponents<IWindowEventListener>();
            windowService.WaitForInstance(Initialize, ServiceInstanceState.Ready);
        }

        private void Initialize(IWindowService instance)
        {
            window = instance.GetWindow(windowId);
            // An unknown window ID leaves the listeners unregistered, and OnDestroy then skips
            // unregistering.
            if (window != null)
            {
                RegisterListeners();
            }
        }

        private void OnDestroy()
        {
            if (window != null)
            {
                UnregisterListeners();
            }
        }

        private void RegisterListeners()
        {
            for (var i = 0; i < eventListeners.Length; i++)
            {
                var listener = eventListeners[i];
                listener.RegisterEvents(window);
            }
        }

        private void UnregisterListeners()
        {
            for (var i = 0; i < eventListeners.Length; i++)
            {
                var listener = eventListeners[i];
                listener.UnregisterEvents();
            }
        }
    }
}
