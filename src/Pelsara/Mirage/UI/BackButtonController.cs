/*
 * Turns an Escape key press into a back action for the topmost window that handles it. Open
 * windows are sorted from highest layer order down. Only the first window with an active
 * IOnBackButtonPressed component among its children is notified, and every such component on it is
 * called.
 */
using UnityEngine;
using System;
using System.Linq;
using Pelsara.Framework.Core.ServiceLocator;
using Pelsara.Framework.UserInterface;

namespace Pelsara.Mirage.UI
{
	public class BackButtonController : MonoBehaviour
	{
		static BackButtonController instance;

		ServiceReference<IWindowService> windowManagerReference;
		
		public static BackButtonController Instance
		{
			get
			{
				return instance;
			}
		}

		WindowManager windowManager
		{
			get
			{
				return windowManagerReference.Reference as WindowManager;
			}
		}
		
		public void Awake()
		{
			instance = this;
		}

		void Update()
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				NotifyWindow();
			}
		}

		void NotifyWindow()
		{
			var openWindows = windowManager.OpenWindows.ToList();
			// A descending sort, since b minus a puts a window of order 5 before one of order 2.
			openWindows.Sort((a, b) => b.Layer.Order - a.Layer.Order);
			for (int i = 0; i < openWindows.Count; i++)
			{
				var window = openWindows[i];
				var backButtonInterfaces = window.GetComponentsInChildren<IOnBackButtonPressed>(false);
				if(backButtonInterfaces.IsEmpty())
				{
					continue;
				}

				for (var j = 0; j < backButtonInterfaces.Length; j++)
				{
					var backButtonInterface = backButtonInterfaces[j];
					backButtonInterface.OnBackButtonPressed();
				}
				break;
			}
		}
	}
}
