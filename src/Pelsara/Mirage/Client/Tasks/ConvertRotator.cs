/*
 * Temporarily reparents a set of pawn transforms under rootObject so they follow the effect's
 * animation, then puts them back. SetParentForRotationAnimation records each original parent,
 * collects the IOnRotationChanged components under the root, and enables the component so Update
 * notifies them every frame. When waitForState finishes, RestoreParents returns each transform to
 * its saved parent and disables updates. CleanUp then clears the lists at the end of the frame and
 * fires triggerOnFinish.
 */
using UnityEngine;
using System.Collections;
using Pelsara.Framework.Routines;
using Pelsara.Framework.Animations;
using System.Collections.Generic;

namespace Pelsara.Mirage.Client.Tasks
{
	public class ConvertRotator : MonoBehaviour
	{
		[SerializeField]
		private Transform rootObject;
		[AnimatorState]
		[SerializeField]
		private string waitForState;
		[AnimatorParameter]
		[SerializeField]
		private string triggerOnFinish;
		[SerializeField]
		private Animator animator;

		private List<Transform> transformList;
		private List<Transform> savedParentList = new List<Transform>();
		private List<IOnRotationChanged> rotationListeners = new List<IOnRotationChanged>();

		public void SetParentForRotationAnimation(List<Transform> transformList)
		{
			// The caller's list is stored, not copied, so CleanUp empties that same list.
			this.transformList = transformList;
			for (int i = 0; i < transformList.Count; i++)
			{
				savedParentList.Add(transformList[i].parent);
				transformList[i].parent = rootObject;
				rotationListeners.AddRange(rootObject.GetComponentsInChildren<IOnRotationChanged>());
			}

			animator.WaitForStateFinish(waitForState, RestoreParents);
			enabled = true;
		}

		void Update()
		{
			for (int i = 0; i < rotationListeners.Count; i++)
			{
				rotationListeners[i].OnRotationChanged();
			}
		}

		private void RestoreParents()
		{
			for (int i = 0; i < transformList.Count; i++)
			{
				// Parents are matched by index, so transformList must keep the order it had when
				// the parents were saved.
				transformList[i].parent = savedParentList[i];
			}

			enabled = false;
			Routine.Start(CleanUp());
		}

		private IEnumerator CleanUp()
		{
			// The lists are cleared and the finish trigger is set only at the end of the frame in
			// which the parents were restored.
			yield return new WaitForEndOfFrame();
			transformList.Clear();
			savedParentList.Clear();
			rotationListeners.Clear();

			animator.SetTrigger(triggerOnFinish);
		}
	}
}
