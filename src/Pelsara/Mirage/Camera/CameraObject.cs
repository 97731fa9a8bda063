/*
 * Registers its camera with the camera controller, both on Start and on each game scene start. The
 * controller then switches it on or off by activating its GameObject.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Mirage.SceneManagement;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.Camera
{
	public class CameraObject : MonoBehaviour, IOnGameSceneStart
	{

		[SerializeField] UnityEngine.Camera camera;
		[SerializeField] CameraController.Type type;

		ServiceReference<CameraController> cameraController;
		public UnityEngine.Camera Camera
		{
			get { return camera; }
		}

		public CameraController.Type Type
		{
			get { return type; }
		}

		void Start()
		{
			// Registering also applies the active state, so a camera whose type is not active
			// deactivates itself here.
			cameraController.Reference.RegisterCamera(this);
		}

		public void OnGameSceneStart()
		{
			cameraController.Reference.RegisterCamera(this);
		}

		public void Enable(bool enable)
		{
			gameObject.SetActive(enable);
		}
	}
}
