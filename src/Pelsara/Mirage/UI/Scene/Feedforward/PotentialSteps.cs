/*
 * Holds a card and its list of step sequences. AddSequence creates each sequence and links it back
 * to this object, which is how a step reaches the card, as the movement visualizer does for the
 * card type.
 */
using System.Collections.Generic;
using Pelsara.Mirage.Client.Cards;

namespace Pelsara.Mirage.UI.Scene.Feedforward
{
	public class PotentialSteps
	{
		private Card card;
		private List<StepSequence> stepSequences = new List<StepSequence>();

		public Card Card
		{
			get { return card; }
		}

		public PotentialSteps(Card card)
		{
			this.card = card;
		}

		public int Count
		{
			get { return stepSequences.Count; }
		}

		public StepSequence AddSequence()
		{
			var sequence = new StepSequence();
			sequence.AddToPotentialSteps(this);
			stepSequences.Add(sequence);
			return sequence;
		}

		public StepSequence this[int index]
		{
			get
			{
				return stepSequences[index];
			}
		}
	}
}
