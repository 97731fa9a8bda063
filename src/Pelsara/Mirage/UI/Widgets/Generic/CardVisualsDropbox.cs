/*
 * Closes the generic Dropbox over CardVisuals, adding no members.
 */
using Pelsara.Mirage.UI.Visualizers;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
    public class CardVisualsDropbox : Dropbox<CardVisuals>
    {
    }
}
