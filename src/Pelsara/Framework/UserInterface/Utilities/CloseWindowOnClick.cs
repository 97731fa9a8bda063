/*
 * On a pointer click, calls CloseLast on the window service when no target ID is set, and
 * otherwise calls Close with that ID. The service is reached through windowService.Reference on
 * each click.
 */
using Pelsara.Framework.Core.ServiceLocator;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Pelsara.Framework.UserInterface.Utilities
{
    public class CloseWindowOnClick : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private WindowID targetWindowId;

        private ServiceReference<IWindowService> windowService;

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (targetWindowId == null)
            {
                windowService.Reference.CloseLast();
            }
            else
            {
                windowService.Reference.Close(targetWindowId);
            }
        }
    }
}
