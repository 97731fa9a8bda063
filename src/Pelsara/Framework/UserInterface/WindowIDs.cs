/*
 * Enum asset of WindowID items, creatable from the GUI/WindowIDs menu; AutoGenerateIDs reports its
 * serialized flag, or false when Values is not a WindowIDs.
 */
using UnityEngine;

using Pelsara.Framework.Enums;

namespace Pelsara.Framework.UserInterface
{
	[CreateAssetMenu(menuName="GUI/WindowIDs", fileName="WindowIDs")]
	public class WindowIDs : Enum<WindowID>
	{
		#region Fields
		[SerializeField] bool autoGenerateIDs = true;
		#endregion

		#region Static Properties
		public static bool AutoGenerateIDs
		{
			get 
			{
				WindowIDs windowIDs = Values as WindowIDs;
				if (windowIDs == null)
					return false;
				return windowIDs.autoGenerateIDs;
			}
		}
		#endregion
	}
}
