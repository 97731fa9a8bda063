/*
 * Empty component that Unity also runs in edit mode; it adds no behavior of its own.
 */
using UnityEngine;

namespace Pelsara.Framework.Core.ServiceLocator
{
	[ExecuteInEditMode]
	public class EditorServiceReporter : MonoBehaviour
	{
	}
}
