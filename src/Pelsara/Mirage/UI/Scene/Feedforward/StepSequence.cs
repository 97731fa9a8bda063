/*
 * Ordered list of steps belonging to one PotentialSteps entry.
 */
using System.Collections.Generic;

namespace Pelsara.Mirage.UI.Scene.Feedforward
{
	public class StepSequence
	{
		private PotentialSteps potentialSteps;

		private List<Step> steps = new List<Step>();

		public StepSequence()
		{
		}

		public PotentialSteps PotentialSteps
		{
			get { return potentialSteps; }
		}

		public void AddToPotentialSteps(PotentialSteps potentialSteps)
		{
			this.potentialSteps = potentialSteps;
		}

		public void Add(Step step)
		{
			// The index is taken before the append so it equals the step's list position, which
			// Previous, Next, IsFirst and IsLast rely on.
			step.AddToSequence(this, steps.Count);
			steps.Add(step);
		}

		public bool ContainsPosition(IntVector2 coordinates)
		{
			return steps.Exists(step => step.Position == coordinates);
		}

		public int Count
		{
			get { return steps.Count; }
		}

		public Step this[int index]
		{
			get
			{
				return steps[index];
			}
		}
	}
}
