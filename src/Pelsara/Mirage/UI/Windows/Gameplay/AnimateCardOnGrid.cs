/*
 * Plays the animation of a played card: a static entry point forwards to the scene's single
 * instance. That instance animates the card visuals into a card root and moves a focus transform
 * while an animator state plays.
 */
using System.Collections;
using DG.Tweening;
using Pelsara.Framework.Animations;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Gameplay
{
	public class AnimateCardOnGrid : MonoBehaviour
	{
		#region Static

		/// <summary>
		/// Set in Awake, and the last instance to wake replaces any earlier one; PlayCardOnGridUnit
		/// needs one to have woken.
		/// </summary>
		private static AnimateCardOnGrid instance;

		#endregion
		
		#region Editor

		[SerializeField] private Transform cardRoot;

		[SerializeField] private Transform focusTransform;

		[SerializeField] private float startToEndAnimation;

		[SerializeField] private Animator animator;

		[SerializeField, AnimatorParameter(AnimatorControllerParameterType.Trigger)]
		private string playCardTrigger;

		[SerializeField, AnimatorState] private string playCardEndState;

		#endregion

		#region Members

		private ServiceReference<VisualsManager> visualsManager = new ServiceReference<VisualsManager>();

		private ServiceReference<IGrid> grid = new ServiceReference<IGrid>();

		#endregion

		#region Start

		private void Awake()
		{
			instance = this;
		}

		#endregion
		
		#region Play Card Animation

		public static Routine PlayCardOnGridUnit(CardVisuals visuals, Tile tile, float duration = 0.6f)
		{
			
			return Routine.Start(instance.CardPlayedAnimation(visuals, tile, duration));
		}

		private IEnumerator CardPlayedAnimation(CardVisuals visuals, Tile tile, float duration = 0.6f)
		{
			// The card's world position is converted into the focus transform's parent space, so
			// both use the same coordinates.
			Vector3 startPosition = focusTransform.parent.InverseTransformPoint(visuals.transform.position);
			focusTransform.localPosition = startPosition;
			visuals.AnimateTo(duration, cardRoot);
			animator.SetTrigger(playCardTrigger);
			Routine playingState = animator.WaitForStateFinish(playCardEndState);
			
			// Without a tile, a fixed UI position is used.
			Vector3 targetUIPosition = tile == null
				? new Vector3(2.5f, 3f)
				: grid.Reference.CoordinatesToUIPosition(tile.Coordinates);
			
			while(playingState.Running)
			{
				// The lerp factor is constant, so the focus stays at that fraction of the way. For
				// example, 0.5 holds it midway until the end state finishes.
				focusTransform.localPosition = Vector3.Lerp(startPosition, targetUIPosition, startToEndAnimation);
				yield return null;
			}
		}

		#endregion

	}
}
