using UnityEngine;

namespace Pelsara.Mirage.UI.Visualizers
{
	/// <summary>
	/// Color for id.
	/// </summary>
	[System.Serializable]
	public class ColorForId
	{
		/// <summary>
		/// Serializable, so Unity stores and shows the id and colour when this is used as a field.
		/// </summary>
		public string id;
		public Color color;
	}
}
