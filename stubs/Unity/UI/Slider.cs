// Stand-in for the Unity engine (UnityEngine.UI.Slider): keeps a value within its range; a change fires onValueChanged.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[System.Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		private float sliderValue;

		public SliderEvent onValueChanged = new SliderEvent();

		public Slider()
		{
			maxValue = 1f;
		}

		public float minValue { get; set; }

		public float maxValue { get; set; }

		public float value
		{
			get { return sliderValue; }
			set
			{
				float clamped = Mathf.Clamp(value, minValue, maxValue);
				if (sliderValue == clamped)
				{
					return;
				}
				sliderValue = clamped;
				onValueChanged.Invoke(sliderValue);
			}
		}
	}
}
