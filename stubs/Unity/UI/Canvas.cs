// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup, RenderMode): keeps what is set.
namespace UnityEngine
{
	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2
	}

	public class Canvas : Behaviour
	{
		public Canvas()
		{
			scaleFactor = 1f;
		}

		public int sortingOrder { get; set; }

		public bool overrideSorting { get; set; }

		public RenderMode renderMode { get; set; }

		public Camera worldCamera { get; set; }

		public float scaleFactor { get; set; }

		public Canvas rootCanvas
		{
			get
			{
				Canvas[] canvases = GetComponentsInParent<Canvas>(true);
				return canvases.Length > 0 ? canvases[canvases.Length - 1] : this;
			}
		}
	}

	public class CanvasGroup : Behaviour
	{
		public CanvasGroup()
		{
			alpha = 1f;
			interactable = true;
			blocksRaycasts = true;
		}

		public float alpha { get; set; }

		public bool interactable { get; set; }

		public bool blocksRaycasts { get; set; }

		public bool ignoreParentGroups { get; set; }
	}
}
