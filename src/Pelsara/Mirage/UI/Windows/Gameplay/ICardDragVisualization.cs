using Pelsara.Mirage.UI.Visualizers;
using Promises;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Gameplay
{
	/// <summary>
	/// Shows where a dragged card will be played and plays it there
	/// </summary>
	public interface ICardDragVisualization
	{
		/// <summary>
		/// Called once at the start of each drag, before any OnDrag, so implementations reset their
		/// per-drag state here.
		/// </summary>
		void OnBeginDrag(Vector3 dragPosition, CardVisuals visuals);

		void OnDrag(Vector3 dragPosition, CardVisuals visuals);

		void OnFieldEnter(CardVisuals visuals);

		void OnFieldExit(CardDragPointer pointer, CardVisuals visuals);

		IPromise PlayCard(CardVisuals visuals);

		void Cancel();
	}
}
