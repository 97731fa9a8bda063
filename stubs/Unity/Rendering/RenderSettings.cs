// Stand-in for the Unity engine (UnityEngine.RenderSettings): keeps what is set.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Material skybox { get; set; }

		public static Color fogColor { get; set; }

		public static Color ambientLight { get; set; }
	}
}
