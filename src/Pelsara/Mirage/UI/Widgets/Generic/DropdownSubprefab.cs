/*
 * Binds the sub-prefab mechanism to a TMP_Dropdown component and adds no behavior of its own.
 */
using Pelsara.Framework.SubPrefab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
	public class DropdownSubprefab : SubPrefab<TMP_Dropdown>
	{

	}
}
