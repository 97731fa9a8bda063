// Stand-in for the Unity engine (UnityEngine.Canvas, CanvasGroup, RenderMode): keeps what is set; a root canvas on the screen covers it,
// its centre at the screen's centre, so that UI world positions are screen pixels as the UI camera and the device see them.
using System.Collections.Generic;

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
		private static readonly List<Canvas> canvases = new List<Canvas>();

		public Canvas()
		{
			canvases.Add(this);
			scaleFactor = 1f;
		}

		/// <summary>
		/// Unity sizes screen-space root canvases to the screen itself; in this stub that happens
		/// only when this runs.
		/// </summary>
		internal static void PlaceRootCanvases()
		{
			canvases.RemoveAll(canvas => canvas == null);
			foreach (Canvas canvas in canvases)
			{
				RectTransform rect = canvas.transform as RectTransform;
				if (rect == null || !canvas.gameObject.isLive || canvas.rootCanvas != canvas || canvas.renderMode == RenderMode.WorldSpace || (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera != null))
				{
					continue;
				}
				rect.position = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
				rect.sizeDelta = new Vector2(Screen.width, Screen.height) / canvas.scaleFactor;
			}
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
