/*
 * Enum asset of WindowLayer items, creatable from the GUI/Layers menu.
 */
using UnityEngine;

using Pelsara.Framework.Enums;

namespace Pelsara.Framework.UserInterface
{
	[CreateAssetMenu(menuName="GUI/Layers", fileName="WindowLayers")]
	public class WindowLayers : Enum<WindowLayer>
	{
	}
}
