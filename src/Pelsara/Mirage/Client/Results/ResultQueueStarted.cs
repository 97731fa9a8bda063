/*
 * Empty marker result for the start of a result queue.
 */
namespace Pelsara.Mirage.Client.Results
{
    public class ResultQueueStarted : GameResult
    {
        public ResultQueueStarted()
        {
        }
    }
}
