// Stand-in for the Unity engine (UnityEngine.EventSystems.BaseEventData, PointerEventData, RaycastResult): the pointer data the device sends.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public Vector3 worldPosition;
		public Vector2 screenPosition;
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2
		}

		/// <summary>
		/// pointerId starts at 0 here, while Unity's constructor sets it to -1, and the event
		/// system argument is ignored rather than stored.
		/// </summary>
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }

		public Vector2 delta { get; set; }

		public Vector2 pressPosition { get; set; }

		public InputButton button { get; set; }

		public int pointerId { get; set; }

		public int clickCount { get; set; }

		public bool dragging { get; set; }

		public bool eligibleForClick { get; set; }

		public GameObject pointerEnter { get; set; }

		public GameObject pointerPress { get; set; }

		public GameObject pointerDrag { get; set; }

		public RaycastResult pointerCurrentRaycast { get; set; }

		public Camera enterEventCamera { get; set; }

		public Camera pressEventCamera { get; set; }
	}
}
