/*
 * Tints every child SpriteRenderer by multiplying a shared color with each renderer's own color
 * captured in Start, so changing the multiplier never loses the originals.
 */
using UnityEngine;

namespace Pelsara.Mirage.UI.Scene
{
	public class SpriteColorGroup : MonoBehaviour
	{
		private struct SpriteColorData
		{
			public SpriteRenderer sprite;
			public Color originalColor;
		}

		private SpriteColorData[] sprites;

		[SerializeField]
		private Color multipliedColor = new Color(1f, 1f, 1f, 1f);

		public Color MultipliedColor
		{
			get { return multipliedColor; }
		}

		private void Start()
		{
			SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
			sprites = new SpriteColorData[spriteRenderers.Length];

			for (int i = 0; i < spriteRenderers.Length; i++)
			{
				sprites[i].sprite = spriteRenderers[i];
				sprites[i].originalColor = sprites[i].sprite.color;
			}

			ApplyColor();
		}

		private void ApplyColor()
		{
			for (int i = 0; i < sprites.Length; i++)
			{
				sprites[i].sprite.color = multipliedColor * sprites[i].originalColor;
			}
		}

		/// <summary>
		/// Both setters need Start to have run, since ApplyColor reads the cached array.
		/// </summary>
		public void SetColor(Color color)
		{
			multipliedColor = color;
			ApplyColor();
		}

		/// <summary>
		/// An alpha of 0.2 on a sprite whose own alpha is 0.5 yields 0.1.
		/// </summary>
		public void SetAlpha(float alpha)
		{
			multipliedColor.a = alpha;
			ApplyColor();
		}
	}
}
