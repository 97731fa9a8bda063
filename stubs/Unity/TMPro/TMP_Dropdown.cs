// Stand-in for TextMesh Pro (TMPro.TMP_Dropdown): a list of options and the chosen index; a change fires onValueChanged; a tap opens the DropdownList.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Dropdown : Selectable, IPointerClickHandler
	{
		[System.Serializable]
		public class OptionData
		{
			public OptionData()
			{
			}

			public OptionData(string text)
			{
				this.text = text;
			}

			public string text { get; set; }
		}

		[System.Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		private List<OptionData> optionList = new List<OptionData>();
		private int selected;

		public DropdownEvent onValueChanged = new DropdownEvent();

		public TMP_Text captionText { get; set; }

		public List<OptionData> options
		{
			get { return optionList; }
			set { optionList = value; RefreshShownValue(); }
		}

		public int value
		{
			get { return selected; }
			set
			{
				int clamped = Mathf.Clamp(value, 0, optionList.Count - 1);
				if (selected == clamped)
				{
					return;
				}
				selected = clamped;
				RefreshShownValue();
				onValueChanged.Invoke(selected);
			}
		}

		public void AddOptions(List<string> texts)
		{
			foreach (string text in texts)
			{
				optionList.Add(new OptionData(text));
			}
			RefreshShownValue();
		}

		public void AddOptions(List<OptionData> newOptions)
		{
			optionList.AddRange(newOptions);
			RefreshShownValue();
		}

		public void ClearOptions()
		{
			optionList.Clear();
			selected = 0;
			RefreshShownValue();
		}

		public void RefreshShownValue()
		{
			if (captionText != null)
			{
				captionText.text = selected >= 0 && selected < optionList.Count ? optionList[selected].text : string.Empty;
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
			{
				return;
			}
			// Hands the option texts to DropdownList; TMP_Dropdown instead builds its list by
			// copying its template object.
			DropdownList.Toggle(this, optionList.ConvertAll(option => option.text), index => value = index);
		}
	}
}
