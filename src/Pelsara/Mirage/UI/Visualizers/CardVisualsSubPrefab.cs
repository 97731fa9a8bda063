/*
 * Binds CardVisuals to the SubPrefab base with no members of its own.
 */
using Pelsara.Framework.SubPrefab;
using UnityEngine;

namespace Pelsara.Mirage.UI.Visualizers
{
	public class CardVisualsSubPrefab : SubPrefab<CardVisuals>
	{
	}
}
