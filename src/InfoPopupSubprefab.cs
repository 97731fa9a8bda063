/*
 * Declares a sub-prefab slot typed to InfoPopup, with no members of its own.
 */
using Pelsara.Framework.SubPrefab;
using Pelsara.Mirage.UI.Widgets.Popups;

public class InfoPopupSubprefab : SubPrefab<InfoPopup>
{

}
