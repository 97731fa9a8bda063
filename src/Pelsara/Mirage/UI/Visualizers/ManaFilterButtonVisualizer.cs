/*
 * Button for one mana cost in a filter; it toggles that cost on and off and shows a toggle image
 * while the cost is enabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Visualizers
{
    public class ManaFilterButtonVisualizer : DataVisualizer<int> {
        [SerializeField]
        private Button button;

        [SerializeField]
        private Text buttonText;

        [SerializeField]
        private Image toggle;

        private bool costEnabled = true;

        public event Action<int, bool> OnClickEvent;

        protected override void OnCreate()
        {
            button.onClick.AddListener(DispatchOnClickEvent);
        }

        protected override void OnDisplay()
        {
            buttonText.text = Item.ToString();
            toggle.gameObject.SetActive(costEnabled);
        }

        private void DispatchOnClickEvent()
        {
            // The state flips and redraws before listeners run, so they receive the new state, and
            // the first click sends false.
            costEnabled = !costEnabled;
            Display();

            if (OnClickEvent != null) {
                OnClickEvent(Item, costEnabled);
            }
        }
    }
}
