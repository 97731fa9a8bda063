/*
 * Page that exposes the GridLayoutGroup assigned in the inspector through a read-only property.
 */
using Pelsara.Mirage.UI.Widgets.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pelsara.Mirage.UI.Windows.Collection
{
	public class CollectionPage : Page
	{
		[SerializeField]
		private GridLayoutGroup gridLayout;

		public GridLayoutGroup GridLayout => gridLayout;
	}
}
