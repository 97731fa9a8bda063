// Stand-in for the Unity engine (UnityEngine.UI.Image): keeps its sprite, fill and colour.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		private float fill = 1f;

		public Sprite sprite { get; set; }

		public float fillAmount
		{
			get { return fill; }
			set { fill = Mathf.Clamp01(value); }
		}

		public void SetNativeSize()
		{
			if (sprite != null && rectTransform != null)
			{
				// Unity also divides by pixels per unit; this stub doesn't.
				rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
			}
		}
	}
}
