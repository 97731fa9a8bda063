/*
 * Sub-prefab slot for ButtonHighlight; BaseCardActionGUI instantiates it during window
 * initialization.
 */
namespace Pelsara.Mirage.UI.Windows
{
	using Pelsara.Framework.SubPrefab;
	public class ButtonHighlightSubPrefab : SubPrefab<ButtonHighlight>
	{ }
}
