using UnityEngine;

namespace Pelsara.Framework.Animations
{
	/// <summary>
	/// Marks a string field as the name of a parameter of the object's animator, of one of the given types.
	/// </summary>
	public class AnimatorParameterAttribute : PropertyAttribute
	{
		private readonly AnimatorControllerParameterType[] parameterTypes;

		public AnimatorParameterAttribute() : this(new AnimatorControllerParameterType[0])
		{
		}

		public AnimatorParameterAttribute(AnimatorControllerParameterType parameterType) : this(new[] { parameterType })
		{
		}

		public AnimatorParameterAttribute(AnimatorControllerParameterType[] parameterTypes)
		{
			this.parameterTypes = parameterTypes;
		}
	}
}
