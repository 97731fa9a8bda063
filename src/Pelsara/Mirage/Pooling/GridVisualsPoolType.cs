/*
 * Pool types for grid visual pieces: straight, two corner kinds, cross section.
 */
namespace Pelsara.Mirage.Pooling
{
	public enum GridVisualsPoolType
	{
		Straight,
		InnerCorner,
		OuterCorner,
		CrossSection
	}
}
