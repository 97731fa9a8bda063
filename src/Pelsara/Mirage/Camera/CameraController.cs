/*
 * Keeps at most one registered camera object per camera type and keeps only the one of the
 * selected type active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pelsara.Mirage.Camera
{
	public class CameraController : MonoBehaviour
	{
		public enum Type
		{
			MainMenu,
			InGame,
			Rewards,
			ParticleBackground,
		}

		/// <summary>
		/// Registering a second object of the same type replaces the first one.
		/// </summary>
		Dictionary<Type, CameraObject> camerasByType = new Dictionary<Type, CameraObject>();
		Type activeCamera = Type.ParticleBackground;

		public UnityEngine.Camera ActiveCamera
		{
			// The dictionary indexer throws if no camera of the active type has been registered.
			get { return camerasByType[activeCamera].Camera; }
		}

		public void RegisterCamera(CameraObject camera)
		{
			camerasByType[camera.Type] = camera;
			camera.Enable(camera.Type == activeCamera);
		}

		public void SwitchToCamera(Type type)
		{
			activeCamera = type;
			// Copied to a list so entries can be removed while the loop runs.
			var list = camerasByType.Values.ToList();
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if(list[i] == null)
				{
					UnregisterCamera(list[i]);
					continue;
				}
				list[i].Enable(list[i].Type == type);
			}
		}

		private void UnregisterCamera(CameraObject camera)
		{
			camerasByType.Remove(camera.Type);
		}
	}
}
