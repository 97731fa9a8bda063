/*
 * On a pointer click, calls Open on the window service with the configured ID. There is no null
 * check, so the ID is passed on as it stands.
 */
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace Pelsara.Framework.UserInterface.Utilities
{
    /// <summary>
    /// Behaviour to open a specific window on click
    /// </summary>
    public class OpenWindowOnClick : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the field name windowId.
        /// </summary>
        [FormerlySerializedAs("windowId"), SerializeField]
        private WindowID targetWindowId;

        private ServiceReference<IWindowService> windowService;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            windowService.Reference.Open(targetWindowId);
        }
    }
}
