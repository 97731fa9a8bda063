using System.Collections;

namespace Pelsara.Framework.Routines
{
	/// <summary>
	/// Yield instruction that waits for seconds of real time, whatever the time scale.
	/// </summary>
	public class WaitForRealSeconds : IEnumerator
	{
		private readonly float endTime;

		public WaitForRealSeconds(float seconds)
		{
			// The end time is fixed at construction, so create the instance where the wait starts.
			// Real time is not affected by Time.timeScale.
			endTime = UnityEngine.Time.realtimeSinceStartup + seconds;
		}

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return UnityEngine.Time.realtimeSinceStartup < endTime;
		}

		public void Reset()
		{
		}
	}
}
