// Stand-in for the Unity engine (UnityEngine.Plane): a plane and ray casts against it.
using System;

namespace UnityEngine
{
	public struct Plane
	{
		private Vector3 normalValue;
		private float distanceValue;

		public Plane(Vector3 inNormal, float d)
		{
			normalValue = inNormal.normalized;
			distanceValue = d;
		}

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			normalValue = inNormal.normalized;
			distanceValue = -Vector3.Dot(normalValue, inPoint);
		}

		public Vector3 normal
		{
			get { return normalValue; }
			set { normalValue = value; }
		}

		public float distance
		{
			get { return distanceValue; }
			set { distanceValue = value; }
		}

		public float GetDistanceToPoint(Vector3 point)
		{
			return Vector3.Dot(normalValue, point) + distanceValue;
		}

		public bool GetSide(Vector3 point)
		{
			return GetDistanceToPoint(point) > 0f;
		}

		public bool Raycast(Ray ray, out float enter)
		{
			float along = Vector3.Dot(ray.direction, normalValue);
			float toPlane = -Vector3.Dot(ray.origin, normalValue) - distanceValue;
			if (Mathf.Approximately(along, 0f))
			{
				enter = 0f;
				return false;
			}
			enter = toPlane / along;
			return enter > 0f;
		}
	}
}
