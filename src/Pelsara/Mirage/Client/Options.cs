/*
 * Answers, from the server's allowed-move lists, whether a card may be played, where it may go, or
 * whether it may be recycled. It also turns a chosen move into the list indices the server
 * expects.
 */
using System.Collections.Generic;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Client.Cards;

namespace Pelsara.Mirage.Client
{
	/// <summary>
	/// The moves the server allows the local player to make now.
	/// </summary>
	public class Options
	{
		private List<PlayOptions> playOptions;
		private List<string> recycleOptions;

		public Options(List<PlayOptions> playOptions, List<string> recycleOptions)
		{
			// Null lists become empty, so every query below can read Count and Contains without
			// null checks.
			this.playOptions = playOptions ?? new List<PlayOptions>();
			this.recycleOptions = recycleOptions ?? new List<string>();
		}

		public bool HasOptions
		{
			// Counts only play options; recycle options are reported by HasRecycleOptions.
			get { return playOptions.Count > 0; }
		}

		public bool HasRecycleOptions
		{
			get { return recycleOptions.Count > 0; }
		}

		public PlayOptions GetPlayOptions(Card card)
		{
			return playOptions.Find(o => o.CardId == card.Id);
		}

		public bool CanPlayCard(Card card)
		{
			return GetPlayOptions(card) != null;
		}

		public bool CanPlayCardAt(Card card, Tile tile)
		{
			PlayOptions cardOptions = GetPlayOptions(card);
			// An empty target list means the card needs no target, so any tile is accepted.
			return cardOptions != null && (cardOptions.Targets.Count == 0 || cardOptions.Targets.Contains(tile.Id));
		}

		public bool CanRecycleCard(Card card)
		{
			return card != null && recycleOptions.Contains(card.Id);
		}

		public OptionIndex GetPlayOption(Card card, Tile tile)
		{
			int cardIndex = playOptions.FindIndex(o => o.CardId == card.Id);
			// Both indices are -1 when the card is not offered; the target index is also -1 when
			// tile is null or not among that card's targets.
			int targetIndex = cardIndex < 0 || tile == null ? -1 : playOptions[cardIndex].Targets.IndexOf(tile.Id);
			return new OptionIndex(cardIndex, targetIndex);
		}

		public OptionIndex GetRecycleOption(Card card)
		{
			return new OptionIndex(recycleOptions.IndexOf(card.Id), -1);
		}
	}
}
