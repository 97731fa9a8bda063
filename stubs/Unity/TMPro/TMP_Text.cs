// Stand-in for TextMesh Pro (TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro, TextAlignmentOptions): keeps its text; the device's screen command prints it.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257,
		Top = 258,
		TopRight = 260,
		Left = 513,
		Center = 514,
		Right = 516,
		BottomLeft = 1025,
		Bottom = 1026,
		BottomRight = 1028
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		protected TMP_Text()
		{
			text = string.Empty;
			alignment = TextAlignmentOptions.TopLeft;
		}

		public virtual string text { get; set; }

		public TextAlignmentOptions alignment { get; set; }

		public float alpha
		{
			get { return color.a; }
			set
			{
				Color textColor = color;
				textColor.a = value;
				color = textColor;
			}
		}

		public void SetText(string sourceText)
		{
			text = sourceText;
		}

		/// <summary>
		/// Builds no mesh here; TextMesh Pro regenerates the text geometry at once.
		/// </summary>
		public void ForceMeshUpdate()
		{
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}
}
