// Stand-in for TextMesh Pro (TMPro.TMP_InputField): keeps its text; a change fires onValueChanged.
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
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
			// No character limit or validation is applied, unlike TMP_InputField.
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
