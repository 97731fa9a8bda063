// Stand-in for the Unity engine (UnityEngine.Animation, AnimationState, AnimationClip): keeps the states' speed and time; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public AnimationClip()
		{
			length = Animator.StateLength;
		}

		public float length { get; set; }
	}

	public class AnimationState
	{
		internal AnimationState(string name, float length)
		{
			this.name = name;
			this.length = length;
			speed = 1f;
		}

		public string name { get; private set; }

		public float length { get; private set; }

		public float speed { get; set; }

		public float time { get; set; }

		public bool enabled { get; set; }
	}

	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				AnimationState state;
				// An unknown name gets a new state here, while Unity returns null for a name the
				// component has no clip for.
				if (!states.TryGetValue(name, out state))
				{
					state = new AnimationState(name, clip != null && clip.name == name ? clip.length : Animator.StateLength);
					states[name] = state;
				}
				return state;
			}
		}

		public bool Play()
		{
			return clip != null;
		}

		public void Sample()
		{
		}
	}
}
