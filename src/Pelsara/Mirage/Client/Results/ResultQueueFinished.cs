/*
 * Empty marker result for the end of a result queue.
 */
namespace Pelsara.Mirage.Client.Results
{
    public class ResultQueueFinished : GameResult
    {
        public ResultQueueFinished()
        {
        }
    }
}
