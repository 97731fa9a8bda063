// Stand-in for the Unity engine (UnityEngine.EventSystems.UIBehaviour, EventSystem).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool IsActive()
		{
			return isActiveAndEnabled;
		}
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		protected override void OnEnable()
		{
			// Here current stays set after this EventSystem is disabled; in Unity, disabling it
			// takes it out of the list that current is read from.
			current = this;
		}
	}
}
