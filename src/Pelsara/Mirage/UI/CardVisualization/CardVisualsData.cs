/*
 * Editor-creatable ScriptableObject asset type built on the framework Enum base for
 * CardVisualsDataItem.
 */
using System;
using Pelsara.Framework.Enums;
using UnityEngine;

namespace Pelsara.Mirage.UI.CardVisualization
{
	[CreateAssetMenu(menuName = "ScriptableObject/Card Visuals Data", fileName = "CardVisualsData")]
	public class CardVisualsData : Enum<CardVisualsDataItem>
	{
	}
}
