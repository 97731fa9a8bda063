/*
 * Sets the instantiated TextPrefab's text to the serialized string once, when OnInstantiate runs.
 */
using Pelsara.Framework.SubPrefab;
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    public class TextSubPrefab : SubPrefab<TextPrefab>
    {
        [SerializeField]
        private string text;

        public override void OnInstantiate()
        {
            Instance.SetText(text);
        }
    }
}
