/*
 * Maps a Kingdom to the DeckVisualsDataItem whose name matches the kingdom member's name, using
 * Enum lookup by name.
 */
using Pelsara.Framework.Enums;
using Pelsara.Mirage.UI.DeckVisualization;

namespace Pelsara.Mirage.Configs.Decks
{
    public static class KingdomExtentions
    {
        public static DeckVisualsDataItem GetVisuals(this Kingdom kingdom)
        {
            return Enum<DeckVisualsDataItem>.GetEnumItemByName(kingdom.ToString());
        }
    }
}
