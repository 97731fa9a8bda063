/*
 * Base for a single step at a board position; AddToSequence gives it its owning sequence and
 * index, from which Previous, Next, IsFirst and IsLast are derived.
 */
namespace Pelsara.Mirage.UI.Scene.Feedforward
{
	public abstract class Step
	{
		private IntVector2 position;
		private StepSequence sequence;

		private int index;

		public Step(IntVector2 position)
		{
			this.position = position;
		}

		public IntVector2 Position
		{
			get { return position; }
		}

		public StepSequence Sequence
		{
			get { return sequence; }
		}

		/// <summary>
		/// True when any earlier step in the sequence is potentially final, found by walking
		/// Previous recursively back to the first step.
		/// </summary>
		public bool IsUncertainToOccur
		{
			get
			{
				if (Previous == null)
				{
					return false;
				}

				return Previous.IsPotentiallyFinalStep || Previous.IsUncertainToOccur;
			}
		}

		public virtual bool IsPotentiallyFinalStep
		{
			get { return false; }
		}

		public Step Previous
		{
			get
			{
				if (index == 0)
				{
					return null;
				}

				return sequence[index - 1];
			}
		}

		/// <summary>
		/// Reads sequence.Count, so it throws NullReferenceException for a step never added to a
		/// sequence.
		/// </summary>
		public Step Next
		{
			get
			{
				if (index == sequence.Count - 1)
				{
					return null;
				}

				return sequence[index + 1];
			}
		}

		public bool IsFirst
		{
			get { return index == 0; }
		}

		public bool IsLast
		{
			get { return index == sequence.Count - 1; }
		}

		public void AddToSequence(StepSequence sequence, int index)
		{
			this.sequence = sequence;
			this.index = index;
		}
	}
}
