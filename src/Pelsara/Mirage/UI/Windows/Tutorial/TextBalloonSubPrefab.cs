/*
 * Passes its serialized title, description and localized flag to the TextBalloon instance when the
 * sub-prefab is instantiated, so each placed balloon shows its own configured text.
 */
using Pelsara.Framework.SubPrefab;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Tutorial
{
    public class TextBalloonSubPrefab : SubPrefab<TextBalloon>
    {
        [SerializeField]
        private string title;

        [SerializeField]
        private string description;

        [SerializeField]
        private bool localized;

        public override void OnInstantiate()
        {
            Instance.SetContent(title, description, localized);
        }
    }
}
