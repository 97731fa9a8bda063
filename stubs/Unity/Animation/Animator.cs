// Stand-in for the Unity engine (UnityEngine.Animator, AnimatorStateInfo): a state entered by Play, a trigger or a changed bool is named like it and lasts StateLength seconds; then any state asked about counts as finished.
// A trigger or a changed bool reaches its state through a transition of TransitionLength seconds; Play jumps there at once.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		public const float StateLength = 0.5f;
		public const float TransitionLength = 0.1f;

		private readonly Dictionary<string, object> values = new Dictionary<string, object>();
		private string stateName = string.Empty;
		private float stateStart = -StateLength;
		private float transitionStart = -TransitionLength;

		public Animator()
		{
			speed = 1f;
		}

		public float speed { get; set; }

		public bool isInitialized
		{
			get { return isActiveAndEnabled; }
		}

		public int layerCount
		{
			// Fixed at one here; Unity counts the layers of the assigned controller.
			get { return 1; }
		}

		private void EnterState(string name)
		{
			stateName = name;
			stateStart = Time.time;
		}

		public void Play(string stateName)
		{
			int dot = stateName.LastIndexOf('.');
			EnterState(dot >= 0 ? stateName.Substring(dot + 1) : stateName);
		}

		public void SetTrigger(string name)
		{
			// The trigger is stored as unset here, while Unity keeps a trigger set until a
			// transition consumes it or ResetTrigger clears it.
			values[name] = false;
			EnterState(name);
			transitionStart = Time.time;
		}

		public void ResetTrigger(string name)
		{
			values[name] = false;
		}

		public void SetBool(string name, bool value)
		{
			object old;
			if ((values.TryGetValue(name, out old) && old is bool && (bool)old) == value)
			{
				return;
			}
			values[name] = value;
			EnterState(name);
			transitionStart = Time.time;
		}

		public void SetFloat(string name, float value)
		{
			values[name] = value;
		}

		public float GetFloat(string name)
		{
			object value;
			return values.TryGetValue(name, out value) && value is float ? (float)value : 0f;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(stateName, (Time.time - stateStart) / StateLength, StateLength, speed);
		}

		public bool IsInTransition(int layerIndex)
		{
			return Time.time - transitionStart < TransitionLength;
		}
	}

	public struct AnimatorStateInfo
	{
		private readonly string name;
		private readonly float normalized;
		private readonly float stateLength;
		private readonly float stateSpeed;

		internal AnimatorStateInfo(string name, float normalizedTime, float length, float speed)
		{
			this.name = name;
			normalized = normalizedTime;
			stateLength = length;
			stateSpeed = speed;
		}

		public float normalizedTime
		{
			get { return normalized; }
		}

		public float length
		{
			get { return stateLength; }
		}

		public float speed
		{
			get { return stateSpeed; }
		}

		public bool IsName(string name)
		{
			if (normalized >= 1f || name == this.name)
			{
				return true;
			}
			int dot = name.LastIndexOf('.');
			return dot >= 0 && name.Substring(dot + 1) == this.name;
		}
	}

	public enum AnimatorControllerParameterType
	{
		Float = 1,
		Int = 3,
		Bool = 4,
		Trigger = 9
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
		}
	}
}
