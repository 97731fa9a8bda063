/*
 * Groups results so that GameResultQueue plays them in list order right after the composite,
 * before any later pending results.
 */
using System.Collections.Generic;

namespace Pelsara.Mirage.Client
{
	public class CompositeGameResult : GameResult
	{
		private List<GameResult> gameResults;

		public CompositeGameResult(List<GameResult> gameResults)
		{
			this.gameResults = gameResults;
		}

		public List<GameResult> GameResults
		{
			get
			{
				return gameResults;
			}
		}
	}
}
