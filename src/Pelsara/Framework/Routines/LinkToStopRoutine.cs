/*
 * Wraps a single Routine in a public field set at construction.
 */
namespace Pelsara.Framework.Routines
{
	public class LinkToStopRoutine
	{
		public Routine routine;
		public LinkToStopRoutine(Routine routine)
		{
			this.routine = routine;
		}
	}
}
