using UnityEngine;
using Pelsara.Framework.Enums;

namespace Pelsara.Framework.UserInterface
{
	public class WindowLayer : EnumItem
	{
		//The history mode for this layer within the window service.  
		[SerializeField] LayerHistoryMode historyMode; 
		
		#region Properties
		public LayerHistoryMode HistoryMode
		{
			get { return historyMode; }
		}
		
		/// <summary>
		/// This is a read-only view of the order value from EnumItem. It is set in the enum data,
		/// not here.
		/// </summary>
		public int Order
		{
	        get { return order; }
	    }
		#endregion
	}
}
