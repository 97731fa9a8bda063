/*
 * Each time the object is enabled, its Graphic is hidden and then shown again in the callback
 * passed to Routine.WaitForNumberOfFrames with 1. In that callback the object is also reparented
 * to changeParentTransformTo, keeping its world position. This is skipped when the object's name
 * equals changeParentWhenNameNotEquals.
 */
namespace Pelsara.Framework.TweakPanel
{
	using Pelsara.Framework.Routines;


	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent(typeof(Graphic))]
	public class DropdownFix : MonoBehaviour
	{
		[Tooltip("Leave empty to not change parent")]
		[SerializeField]
		private Transform changeParentTransformTo;

		private Graphic graphic;

		[SerializeField]
		private string changeParentWhenNameNotEquals = "Template";

		private void Awake()
		{
			this.graphic = this.GetComponent<Graphic>();
		}

		private void OnEnable()
		{
			this.graphic.enabled = false;
			Routine.WaitForNumberOfFrames(1, () =>
			{
				this.graphic.enabled = true;

				// With no target set nothing is reparented. An object named like the template, by
				// default "Template", also stays where it is.
				if (this.changeParentTransformTo != null && this.name != this.changeParentWhenNameNotEquals)
				{
					this.transform.SetParent(this.changeParentTransformTo, true);
				}
			});
		}
	}
}
