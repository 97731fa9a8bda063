/*
 * Shows an opponent's card in big size at an anchor, waits showDuration seconds, runs the
 * card-onto-grid animation over playDuration, then gives the card visuals back to the visuals
 * manager. Awake stores the component in a static field so callers can start this through the
 * static PlayCardAnimation, which returns the running Routine.
 */
using System.Collections;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.Routines;
using Pelsara.Mirage.Client.Board;
using Pelsara.Mirage.Graphics;
using Pelsara.Mirage.UI.Visualizers;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Gameplay
{
	/// <summary>
	/// Shows a card the opponent plays, then plays it onto the grid
	/// </summary>
	public class OpponentCardDisplayController : MonoBehaviour
	{
		/// <summary>
		/// Holds the most recent instance to run Awake; PlayCardAnimation needs one to exist first.
		/// </summary>
		private static OpponentCardDisplayController instance;

		[SerializeField] private Transform cardAnchor;

		[SerializeField] private float showDuration = 1f;

		[SerializeField] private float playDuration = 0.6f;

		private ServiceReference<VisualsManager> visualsManager = new ServiceReference<VisualsManager>();

		private void Awake()
		{
			instance = this;
		}

		public static Routine PlayCardAnimation(Tile tile, IVisualizableAsCard card)
		{
			return Routine.Start(instance.CardAnimation(tile, card));
		}

		private IEnumerator CardAnimation(Tile tile, IVisualizableAsCard card)
		{
			CardVisuals visuals = visualsManager.Reference.GetCardVisuals(card, CardVisuals.Size.Big);
			visuals.ShowAt(cardAnchor, Vector3.zero, 1f, default(Quaternion), false, false, false, CardVisuals.Size.Big);
			visuals.Display();

			yield return new WaitForSeconds(showDuration);

			// Waits for the grid animation to finish so the visuals are not released while still
			// moving.
			yield return AnimateCardOnGrid.PlayCardOnGridUnit(visuals, tile, playDuration);

			visualsManager.Reference.ReleaseCardVisuals(visuals);
		}
	}
}
