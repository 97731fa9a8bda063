/*
 * On click, finds the reward popup window with the configured id through the window service and
 * advances it to its next reward.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.UI.Windows;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RewardConfirmButton : MonoBehaviour, IPointerClickHandler
{
	[SerializeField]
	private WindowID targetWindowId;
	
	ServiceReference<IWindowService> windowService = new ServiceReference<IWindowService>();
	
	public virtual void OnPointerClick (PointerEventData eventData)
	{
		windowService.Reference.GetWindow<RewardPopupWindow> (targetWindowId).ShowNextReward ();
	}
}
