/*
 * Wraps a typed handler so steps can be dispatched without knowing their type; Create casts with
 * as, so a mismatched step reaches the handler as null.
 */
namespace Pelsara.Mirage.UI.Scene.Feedforward
{
	public abstract class StepVisualizerBase
	{
		public abstract void Create(Step unitStep);
	}

	public class StepVisualizer<T> : StepVisualizerBase where T : Step 
	{
		public delegate void StepVisualizerCreator(T unitStep);

		private StepVisualizerCreator creator;

		public StepVisualizer(StepVisualizerCreator creator)
		{
			this.creator = creator;
		}

		public override void Create(Step unitStep)
		{
			creator(unitStep as T);
		}
	}
}
