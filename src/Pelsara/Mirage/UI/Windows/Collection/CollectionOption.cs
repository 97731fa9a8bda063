/*
 * Dropdown option that also carries a key string.
 */
using TMPro;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public class CollectionOption : TMP_Dropdown.OptionData
	{
		public string key;
	}
}
