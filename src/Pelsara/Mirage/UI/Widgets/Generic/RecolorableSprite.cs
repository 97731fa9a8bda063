using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    /// <summary>
    /// Class that allows you to change the color of the sprite by multiplying it
    /// with the sprites original color.
    /// </summary>
    public class RecolorableSprite
    {
        /// <summary>
        /// The value returned is the multiplier, not the renderer's final color. Setting it always
        /// starts from the original color, so repeated sets never compound.
        /// </summary>
        public Color Color
        {
            get
            {
                return multipliedColor;
            }
            set
            {
                multipliedColor = value;
                // White leaves the sprite unchanged. Example: original alpha 0.5 times multiplier
                // alpha 0.5 shows 0.25.
                sprite.color = originalColor * multipliedColor;
            }
        }

        private SpriteRenderer sprite;

        private Color originalColor;

        private Color multipliedColor = Color.white;

        public RecolorableSprite(SpriteRenderer sprite)
        {
            this.sprite = sprite;
            // Captured once here. A later direct change to the renderer color is overwritten by
            // the next Color set or Reset.
            originalColor = sprite.color;
        }

        /// <summary>
        /// Sets the alpha of the sprite's color in scale from 0 to 1
        /// </summary>
        public void SetOpacity(float fraction)
        {
            // Only the multiplier's alpha is replaced, so the shown alpha stays scaled by the
            // original alpha.
            Color color = Color;
            color.a = fraction;
            Color = color;
        }

        /// <summary>
        /// Resets the color to original
        /// </summary>
        public void Reset()
        {
            sprite.color = originalColor;
            multipliedColor = Color.white;
        }
    }
}
