/*
 * When its window gains focus, asks the background controller to crossfade to the background set
 * in the inspector.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using UnityEngine;

namespace Pelsara.Mirage.Camera
{
	public class SetBackgroundColor : MonoBehaviour, IOnWindowFocus
	{
		[SerializeField] Background background;
		ServiceReference<BackgroundController> backgroundController;

		public void OnWindowFocus()
		{
			backgroundController.Reference.SetBackground(background);
		}
	}
}
