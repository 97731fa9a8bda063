// Stand-in for the Unity engine (UnityEngine.UI.InputField): keeps its text; a change fires onValueChanged, the device's typing ends with onEndEdit.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[System.Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		[System.Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		private string fieldText = string.Empty;

		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public SubmitEvent onEndEdit = new SubmitEvent();

		public string text
		{
			get { return fieldText; }
			// Unlike Unity, no character limit or validation applies.
			set
			{
				string newText = value ?? string.Empty;
				if (fieldText == newText)
				{
					return;
				}
				fieldText = newText;
				onValueChanged.Invoke(fieldText);
			}
		}
	}
}
