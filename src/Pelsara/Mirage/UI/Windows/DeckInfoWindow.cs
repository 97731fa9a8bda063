/*
 * Shows a deck's name and a bar chart of how many of its cards have each mana cost from 0 to 9.
 * Display counts the cards per cost into a reused dictionary, turns each count into a bar
 * fraction, and fills the layout group with one ManaBarVisualizer per cost. The dictionary and the
 * bar list are created once at initialization and cleared on every display, so OnWindowInitialized
 * must have run before Display.
 */
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;
using Pelsara.Mirage.Client;
using Pelsara.Mirage.Configs.Decks;
using Pelsara.Mirage.UI.Visualizers;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows
{
    public class DeckInfoWindow : Window, IOnWindowInitialized
    {
        private const float MIN_GRAPH_SIZE = 3f;

        [SerializeField] private LayoutGroup manaLayoutGroup;

        [SerializeField] private Text titleText;

        [SerializeField] private GameObject manaBarPrefab;

        private ServiceReference<ICardConfigManager> cardConfigManager;
        private Dictionary<int, int> manaCardAmountDictionary;

        private List<ManaBarVisualizer.Data> manaBarData;

        public static void Show(DeckTemplate deckTemplate)
        {
            var window = new ServiceReference<IWindowService>();
            DeckInfoWindow deckManagerWindow = window.Reference.GetWindow<DeckInfoWindow>();
            deckManagerWindow.Display(deckTemplate);
            deckManagerWindow.Open();
        }

        public void OnWindowInitialized(Window window)
        {
            manaCardAmountDictionary = new Dictionary<int, int>();
            manaBarData = new List<ManaBarVisualizer.Data>();
        }

        private void UpdateCardAmountDictionary(DeckTemplate deckTemplate)
        {
            manaCardAmountDictionary.Clear();
            // Every cost from 0 to 9 starts at zero, so each cost gets a bar even with no cards; a
            // card whose cost is outside that range has no key, and the increment throws
            // KeyNotFoundException.
            for (int i = 0; i < 10; i++)
            {
                manaCardAmountDictionary.Add(i, 0);
            }

            for (int i = 0; i < deckTemplate.CardIds.Count; i++)
            {
                var cardTemplate = cardConfigManager.Reference.GetCardTemplate(deckTemplate.CardIds[i]);
                manaCardAmountDictionary[cardTemplate.ManaCost]++;
            }
        }

        private void UpdateManaBarSizes()
        {
            manaBarData.Clear();
            // The largest count, raised to at least 3, sets the scale: with a top count of 2, a
            // 2-card bar is 2/3 full, and with a top count of 6, a 3-card bar is half full.
            float max = manaCardAmountDictionary.Aggregate((l, r) => (l.Value > r.Value) ? l : r).Value;
            max = Mathf.Max(max, MIN_GRAPH_SIZE);

            foreach (KeyValuePair<int, int> kp in manaCardAmountDictionary)
            {
                manaBarData.Add(new ManaBarVisualizer.Data(kp.Key, kp.Value, kp.Value / max));
            }
        }

        public void Display(DeckTemplate deckTemplate)
        {
            // The title keeps at most the first 8 characters of the name, so a 12-letter name
            // shows as 8 letters.
            titleText.text = deckTemplate.Name.Substring(0, Mathf.Min(8, deckTemplate.Name.Length));
            UpdateCardAmountDictionary(deckTemplate);
            UpdateManaBarSizes();
            manaLayoutGroup.Populate<ManaBarVisualizer.Data, ManaBarVisualizer>(manaBarData, manaBarPrefab, null, true);
        }
    }
}
