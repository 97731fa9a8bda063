using UnityEngine;

namespace Pelsara.Framework.SubPrefab
{
	/// <summary>
	/// Places an instance of a prefab under its own object, on Awake or when first asked for,
	/// so that a prefab can be reused inside other prefabs.
	/// </summary>
	public class SubPrefab<T> : MonoBehaviour where T : Component
	{
		[SerializeField] private T prefab;

		private T instance;

		public T Instance
		{
			get
			{
				if (instance == null)
				{
					Instantiate();
				}
				return instance;
			}
		}

		protected virtual void Awake()
		{
			if (instance == null)
			{
				Instantiate();
			}
		}

		public void Instantiate()
		{
			if (instance != null)
			{
				return;
			}
			instance = UnityEngine.Object.Instantiate(prefab, transform, false);
			OnInstantiate();
		}

		/// <summary>
		/// Called right after the instance is made, to set it up from the fields of the sub-prefab.
		/// </summary>
		public virtual void OnInstantiate()
		{
		}
	}
}
