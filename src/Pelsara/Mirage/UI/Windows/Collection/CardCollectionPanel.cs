/*
 * Base panel component with empty virtual SoftDisplay and Reset hooks, and an OnPageChanged event
 * that subclasses raise through DispatchOnPageChanged.
 */
using System;
using TMPro;
using UnityEngine;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public class CardCollectionPanel : MonoBehaviour
	{		
		public event Action OnPageChanged;

		public virtual void SoftDisplay()
		{
			
		}

		public virtual void Reset()
		{
			
		}
		
		protected void DispatchOnPageChanged()
		{
			OnPageChanged.Dispatch();
		}
	}
}
