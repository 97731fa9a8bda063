/*
 * Exposes one panel toggle that shows or hides a referenced GameObject, with the panel title taken
 * from this object's name.
 */
namespace Pelsara.Framework.TweakPanel
{
	using UnityEngine;

	[TweakableClass("General", TitleProperty = "TweakTitle")]
	public class TweakGameObjectActivator : MonoBehaviour
	{
		[SerializeField]
		private GameObject gameObjectToActivate;

		private bool initialized;

		/// <summary>
		/// The panel reads and writes a property whose name matches the field, ignoring case, so
		/// changes go through Activated.
		/// </summary>
		[TweakableField(TweakFlag.Default)]
		private bool activated = true;

		private string TweakTitle
		{
			get { return this.gameObject.name; }
		}

		public bool Activated
		{
			get 
			{
				// The first read copies activeSelf, so the panel shows the real state instead of
				// the default true.
				if (!this.initialized)
				{
					this.activated = this.gameObjectToActivate.activeSelf;
					this.initialized = true;
				}

				return this.activated;
			}

			set 
			{ 
				this.activated = value;
				this.gameObjectToActivate.SetActive(value);
			}
		}
	}
}
