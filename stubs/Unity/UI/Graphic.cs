// Stand-in for the Unity engine (UnityEngine.UI.Graphic, MaskableGraphic, VertexHelper): keeps colour and material; no mesh is built.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		private Color graphicColor = Color.white;

		public virtual Color color
		{
			get { return graphicColor; }
			set { graphicColor = value; }
		}

		public virtual Material material { get; set; }

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public virtual bool Raycast(Vector2 sp, Camera eventCamera)
		{
			return isActiveAndEnabled;
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class VertexHelper
	{
		public void Clear()
		{
		}
	}
}
