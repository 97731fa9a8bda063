/*
 * Moves its object by a serialized world offset one frame after it starts.
 */
using UnityEngine;
using System.Collections;

public class MoveWorldPosition : MonoBehaviour 
{
	[SerializeField]
	Vector3 worldOffset;

	IEnumerator Start()
	{
		yield return null;
		transform.position += worldOffset;
	}
}
