using UnityEngine;

namespace Pelsara.Framework.Animations
{
	/// <summary>
	/// Marks a string field as the name of a state of the object's animator.
	/// </summary>
	public class AnimatorStateAttribute : PropertyAttribute
	{
	}
}
