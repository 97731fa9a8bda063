/*
 * BackgroundColorData is a serializable set of background colours, all white by default, that
 * BackgroundDisolveGradientMaterial uses as the start and target of a fade.
 */
namespace Pelsara.Mirage.UI.Windows.Background
{
	using UnityEngine;

	[System.Serializable]
	public class BackgroundColorData
	{
		public Color color = Color.white;
		public Color color1 = Color.white;
		public Color color2 = Color.white;
		public Color color3 = Color.white;
		public Color color4 = Color.white;
		public Color color5 = Color.white;
		public Color cloudColor = Color.white;
	}
}
