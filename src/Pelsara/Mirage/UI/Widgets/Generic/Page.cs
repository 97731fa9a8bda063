/*
 * Base for pages: Display, Show and Hide each call a protected virtual hook for subclasses to
 * override, and the base hooks do nothing.
 */
using UnityEngine;

namespace Pelsara.Mirage.UI.Widgets.Generic
{
	public class Page : MonoBehaviour
	{
		public bool Active { get; set; }

		public void Display()
		{
			OnDisplay();
		}

		protected virtual void OnDisplay()
		{

		}

		public void Show()
		{
			OnShow();
		}

		protected virtual void OnShow()
		{

		}

		public void Hide()
		{
			OnHide();
		}

		protected virtual void OnHide()
        {

		}
	}
}
