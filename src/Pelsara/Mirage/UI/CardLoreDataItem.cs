/*
 * Enum-item data pairing a card id with a tip and a screen time, which is 5 unless set in the
 * inspector.
 */
using Pelsara.Framework.Enums;
using UnityEngine;

namespace Pelsara.Mirage.UI
{
	public class CardLoreDataItem : EnumItem
	{
		[SerializeField] private string cardID;
		[SerializeField] private string tip;
		[SerializeField] private float screenTime = 5f;

		public string CardID
		{
			get { return cardID; }
		}

		public string Tip
		{
			get { return tip; }
		}

		public float ScreenTime
		{
			get { return screenTime; }
		}
	}
}
