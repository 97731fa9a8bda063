/*
 * Campaign progress states, declared as Locked, Available, Completed.
 */
namespace Pelsara.Mirage.Campaign
{
	public enum Progress
	{
		Locked,
		Available,
		Completed
	}
}
