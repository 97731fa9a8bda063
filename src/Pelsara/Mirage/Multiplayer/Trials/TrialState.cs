/*
 * States held in the TrialProgress list of the trials service.
 */
namespace Pelsara.Mirage.Multiplayer.Trials
{
	public enum TrialState
	{
		Not_Started,
		Current_Stage,
		Trial_Won,
		Trial_Lost
	}
}
