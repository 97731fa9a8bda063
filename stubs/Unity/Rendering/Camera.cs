// Stand-in for the Unity engine (UnityEngine.Camera): keeps what is set and projects points with a plain pinhole or orthographic model;
// it draws nothing, but each frame the image effects of an active camera (OnRenderImage of its object's scripts) run as after a render.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private static readonly List<Camera> cameras = new List<Camera>();

		public Camera()
		{
			cameras.Add(this);
			fieldOfView = 60f;
			orthographicSize = 5f;
			nearClipPlane = 0.3f;
			farClipPlane = 1000f;
		}

		public static Camera main
		{
			get
			{
				cameras.RemoveAll(camera => camera == null);
				foreach (Camera camera in cameras)
				{
					if (camera.isActiveAndEnabled && camera.gameObject.isLive && camera.CompareTag("MainCamera"))
					{
						return camera;
					}
				}
				return null;
			}
		}

		internal static void RenderFrame()
		{
			cameras.RemoveAll(camera => camera == null);
			foreach (Camera camera in cameras.ToArray())
			{
				if (!camera.isActiveAndEnabled || !camera.gameObject.isLive)
				{
					continue;
				}
				foreach (MonoBehaviour behaviour in camera.GetComponents<MonoBehaviour>())
				{
					MethodInfo onRenderImage = behaviour.GetType().GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
					if (onRenderImage == null || !behaviour.isActiveAndEnabled)
					{
						continue;
					}
					try
					{
						onRenderImage.Invoke(behaviour, new object[] { new RenderTexture(), null });
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException ?? e, behaviour);
					}
				}
			}
		}

		public bool orthographic { get; set; }

		public float orthographicSize { get; set; }

		public float fieldOfView { get; set; }

		public float nearClipPlane { get; set; }

		public float farClipPlane { get; set; }

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		public float aspect
		{
			get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
		}

		private Vector2 HalfExtentsAt(float distance)
		{
			float halfHeight = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(halfHeight * aspect, halfHeight);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtentsAt(local.z);
			if (half.x == 0f || half.y == 0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			return new Vector3(0.5f + local.x / (2f * half.x), 0.5f + local.y / (2f * half.y), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtentsAt(position.z);
			Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 viewport = WorldToViewportPoint(position);
			return new Vector3(viewport.x * pixelWidth, viewport.y * pixelHeight, viewport.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 view = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				view.SetRow(2, view.GetRow(2) * -1f);
				return view;
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				Matrix4x4 projection = Matrix4x4.zero;
				float depthRange = farClipPlane - nearClipPlane;
				if (orthographic)
				{
					projection.m00 = 1f / (orthographicSize * aspect);
					projection.m11 = 1f / orthographicSize;
					projection.m22 = -2f / depthRange;
					projection.m23 = -(farClipPlane + nearClipPlane) / depthRange;
					projection.m33 = 1f;
				}
				else
				{
					float focal = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
					projection.m00 = focal / aspect;
					projection.m11 = focal;
					projection.m22 = -(farClipPlane + nearClipPlane) / depthRange;
					projection.m23 = -2f * farClipPlane * nearClipPlane / depthRange;
					projection.m32 = -1f;
				}
				return projection;
			}
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, (far - near).normalized);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
