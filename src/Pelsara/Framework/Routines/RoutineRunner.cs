using UnityEngine;

namespace Pelsara.Framework.Routines
{
	/// <summary>
	/// The hidden object whose coroutines run the routines.
	/// </summary>
	internal class RoutineRunner : MonoBehaviour
	{
	}
}
