using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    /// <summary>
   /// Simple text component which takes a TextMeshProUGUI component and allows you to set the text via code or via in-editor field
   /// </summary>
    public class TextPrefab : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI text;

        /// <summary>
        /// Replaces the whole text. The parameter shadows the field, hence this.text.
        /// </summary>
        public void SetText(string text)
        {
            this.text.text = text;
        }
    }
}
