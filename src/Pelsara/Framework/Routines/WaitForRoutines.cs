using System.Collections;
using System.Collections.Generic;

namespace Pelsara.Framework.Routines
{
	/// <summary>
	/// Yield instruction that waits until all the given routines have ended.
	/// </summary>
	public class WaitForRoutines : IEnumerator
	{
		private readonly IEnumerable<Routine> routines;

		public WaitForRoutines(IEnumerable<Routine> routines)
		{
			this.routines = routines;
		}

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			// The sequence is enumerated again each frame, so a lazy query is re-evaluated every
			// time. Null routines count as ended, and an empty set finishes at once.
			foreach (Routine routine in routines)
			{
				if (routine != null && !routine.Ended)
				{
					return true;
				}
			}
			return false;
		}

		public void Reset()
		{
		}
	}
}
