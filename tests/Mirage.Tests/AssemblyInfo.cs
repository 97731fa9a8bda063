using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The engine stand-in's frame loop and the ServiceLocator are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mirage.Tests
{
	internal static class AssemblyInfo
	{
		// The tests run from their build folder, wherever the artifacts go: the game's data is read from the source tree,
		// and the player's settings are kept beside the build, apart from the game's and other builds'.
		[ModuleInitializer]
		internal static void UseSourceResources()
		{
			UnityEngine.Application.persistentDataPath = Path.Combine(System.AppContext.BaseDirectory, "PlayerData");
			UnityEngine.Resources.RootPath = Path.GetFullPath(Path.Combine(SourceFolder(), "..", "..", "src", "Assets", "Resources"));
		}

		private static string SourceFolder([CallerFilePath] string thisFile = "")
		{
			return Path.GetDirectoryName(thisFile);
		}
	}
}
