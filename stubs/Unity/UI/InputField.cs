// Stand-in for the Unity engine (UnityEngine.UI.InputField): keeps its text; a change fires onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[System.Serializable]
		public class OnChangeEvent : UnityEvent<string>
		{
		}

		private string fieldText = string.Empty;

		public OnChangeEvent onValueChanged = new OnChangeEvent();

		public string text
		{
			get { return fieldText; }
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
