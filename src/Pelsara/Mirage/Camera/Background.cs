/*
 * Eight background choices: three general ones and five named after stages.
 */
namespace Pelsara.Mirage.Camera
{
	public enum Background
	{
		Standard,
		Casual,
		Ranked,
		StageNeutral,
		StagePreserve,
		StageRush,
		StageBesiege,
		StageFlood
	}
}
