// Stand-in for the Unity engine (UnityEngine.RenderSettings): keeps what is set; the skybox starts as a blank placeholder material, as a new scene's does.
namespace UnityEngine
{
	public static class RenderSettings
	{
		static RenderSettings()
		{
			skybox = new Material { name = "Default-Skybox" };
		}

		public static Material skybox { get; set; }

		public static Color fogColor { get; set; }

		public static Color ambientLight { get; set; }
	}
}
