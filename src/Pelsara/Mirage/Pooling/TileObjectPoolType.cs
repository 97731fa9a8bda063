/*
 * Pool types for tile objects; None is the zero default value.
 */
namespace Pelsara.Mirage.Pooling
{
	public enum TileObjectPoolType
	{
		None,
		DefaultBuilding,
		DefaultHero
	}
}
