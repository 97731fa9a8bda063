/*
 * Editor-creatable ScriptableObject asset type built on the Enum base for CardLoreDataItem.
 */
using System;
using Pelsara.Framework.Enums;
using UnityEngine;

namespace Pelsara.Mirage.UI
{
	[CreateAssetMenu(menuName = "ScriptableObject/Card Lore Data", fileName = "CardLoreData")]
	public class CardLoreData : Enum<CardLoreDataItem>
	{
	}
}
