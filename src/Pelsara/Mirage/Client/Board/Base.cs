/*
 * A player's base on the board, created without a template or tile. Its strength follows
 * strength-change results, filtered so that only results about this exact instance apply.
 */
using UnityEngine;

namespace Pelsara.Mirage.Client.Board
{
    public class Base : TileObject<Base>
    {
        public override TileObjectType Type
        {
            get { return TileObjectType.Base; }
        }

        public Base(string id, int strength, Player controller): base(id, null, null)
        {
            this.strength = strength;
            this.controller = controller;

			// RESULT HANDLERS
			GameResultQueue resultQueue = gameService.Reference.GameResultQueue;
			resultQueue.AddResultListener<Results.TileObjectStrengthChanged>(OnStrengthChanged, IsBaseMe);
		}

		private void OnStrengthChanged(Results.TileObjectStrengthChanged gameResult)
		{
			// Negative strengths from a result are clamped to 0.
			strength = Mathf.Max(0, gameResult.Strength);
		}

		private bool IsBaseMe(Results.ITileObjectResult gameResult)
		{
			// Uses reference equality, so only results pointing at this object pass the filter.
			return gameResult.TileObject == this;
		}
	}
}
