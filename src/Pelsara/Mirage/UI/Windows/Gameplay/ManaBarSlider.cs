/*
 * Maps a mana amount, clamped to 0–20, onto a slider and a scale. OnValidate reapplies the
 * serialized value in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Gameplay
{
    public class ManaBarSlider : MonoBehaviour
    {
        [SerializeField]
        private RectTransform scaleTransform;

        [SerializeField]
        private float scaleToValue;

        [SerializeField]
        private Slider slider;
        [SerializeField]
        private float mana;

        private void OnValidate()
        {
            this.SetMana(this.mana);
        }

        public void SetMana(float value)
        {
            var normalized = Mathf.Clamp(value, 0, 20);
            this.mana = normalized;

            // The value is scaleToValue at 1 mana and 1 at 20 mana. With scaleToValue 0.2 and mana
            // 10.5, it is 0.6. Below 1 mana the slider stays at scaleToValue and the transform
            // shrinks instead.
            var f = (normalized - 1) / 19.0f * (1 - this.scaleToValue) + this.scaleToValue;
            this.slider.value = Mathf.Max(this.scaleToValue, f);

            var scale = Mathf.Min(1, this.mana);
            this.scaleTransform.localScale = Vector3.one * scale;
        }

        public float GetMana()
        {
            return this.mana;
        }
    }
}
