/*
 * Editor-creatable ScriptableObject asset type built on the Enum base for DeckVisualsDataItem.
 */
using System;
using Pelsara.Framework.Enums;
using UnityEngine;

namespace Pelsara.Mirage.UI.DeckVisualization
{
	[CreateAssetMenu(menuName = "ScriptableObject/Deck Data", fileName = "DeckVisualsData")]
	public class DeckVisualsData : Enum<DeckVisualsDataItem>
	{
	}
}
