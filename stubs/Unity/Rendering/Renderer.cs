// Stand-in for the Unity engine (UnityEngine.Renderer, SpriteRenderer, LineRenderer): keeps what is set.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material shared;
		private bool instanced;

		public Material sharedMaterial
		{
			get { return shared; }
			set
			{
				shared = value;
				instanced = false;
			}
		}

		public Material material
		{
			get
			{
				if (!instanced && shared != null)
				{
					shared = new Material(shared) { name = shared.name + " (Instance)" };
				}
				instanced = true;
				return shared;
			}
			set
			{
				shared = value;
				instanced = true;
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public SpriteRenderer()
		{
			color = Color.white;
		}

		public Color color { get; set; }
	}

	public class LineRenderer : Renderer
	{
		private readonly List<Vector3> positions = new List<Vector3>();

		public int positionCount
		{
			get { return positions.Count; }
			set
			{
				while (positions.Count < value)
				{
					positions.Add(Vector3.zero);
				}
				if (positions.Count > value)
				{
					positions.RemoveRange(value, positions.Count - value);
				}
			}
		}

		/// <summary>
		/// An index at or past positionCount grows the line here. Unity does not grow it and
		/// reports the index as out of bounds.
		/// </summary>
		public void SetPosition(int index, Vector3 position)
		{
			if (index >= positions.Count)
			{
				positionCount = index + 1;
			}
			positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}
	}
}
