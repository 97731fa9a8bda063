using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Pelsara.Framework.Core.ServiceLocator;

namespace Pelsara.Mirage.ServiceReporters
{
	public class EditorServiceReporter : ExtendedServiceReporter
	{
		#region Variables + Editor (private)

		/// <summary>
		/// Set in the inspector. This is the instance registered as IGrid.
		/// </summary>
		[SerializeField]
		SquareGrid grid;

		#endregion Variables + Editor (private)

		/// <summary>
		/// Locate and register all the services within this scene.
		/// </summary>
		protected override void RegisterServices(ServiceLocator locator)
		{
		}

		public override void RegisterEditorServices(ServiceLocator locator)
		{
			// Any existing IGrid is removed first so that this grid replaces it.
			if (locator.HasService<IGrid>())
			{
				locator.Remove<IGrid>();
			}

			locator.RegisterInstance<IGrid>(grid);
		}

		/// <summary>
		/// Remove services that this reporter controls.
		/// </summary>
		protected override void RemoveServices(ServiceLocator locator)
		{
		}
	}
}
