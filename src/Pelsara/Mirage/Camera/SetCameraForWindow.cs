/*
 * When its window is shown, switches the camera controller to the camera type set here, which
 * deactivates all others.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using UnityEngine;

namespace Pelsara.Mirage.Camera
{
	public class SetCameraForWindow : MonoBehaviour, IOnWindowShow
	{

		[SerializeField] CameraController.Type camera;
		ServiceReference<CameraController> cameraController;

		public void OnWindowShow()
		{
			cameraController.Reference.SwitchToCamera(camera);
		}
	}
}
