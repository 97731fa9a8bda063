// Stand-in for the Unity engine (UnityEngine.Texture, Texture2D, RenderTexture): blank placeholder images.
namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
	}
}
