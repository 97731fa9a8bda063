/*
 * Closes a window when a back press reaches it. It closes the configured window if one is set, and
 * otherwise the most recently opened window through the window service.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using UnityEngine;

namespace Pelsara.Mirage.UI
{
	public class CloseWindowOnBack : MonoBehaviour, IOnBackButtonPressed
	{
		[SerializeField]
		WindowID targetWindowId;

		ServiceReference<IWindowService> windowService;

		#region IOnBackButtonPressed implementation
		public void OnBackButtonPressed ()
		{
			if(targetWindowId == null)
			{
				windowService.Reference.CloseLast();
			}
			else
			{
				windowService.Reference.Close(targetWindowId);
			}
		}
		#endregion
	}
}
